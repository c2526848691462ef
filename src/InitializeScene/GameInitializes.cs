/*
 * Runs a five-stage loading sequence. Each of four stages sets a localized status, runs its own
 * coroutine to completion, then marks one loading step done. A final Ready status stays on screen
 * for one frame before the loading screen closes. Each stage coroutine waits a single frame, so
 * the whole sequence advances one stage per frame.
 */
using System.Collections;
using UnityEngine;
using DefaultNamespace.Localization;

namespace InitializeScene
{
    public class GameInitializes : MonoBehaviour
    {
        private IEnumerator Start()
        {
            var loadingScreen = LoadingScreen.Instance;

            // The null-conditional calls let this sequence run in a scene that has no loading
            // screen instance.
            loadingScreen?.SetStatus(
                LocalizationManager.Text("Загружаем мир...", "Loading world..."));
            yield return StartCoroutine(LoadWorld());
            loadingScreen?.CompleteStep();

            loadingScreen?.SetStatus(
                LocalizationManager.Text("Загружаем игрока...", "Loading player..."));
            yield return StartCoroutine(SpawnPlayer());
            loadingScreen?.CompleteStep();

            loadingScreen?.SetStatus(
                LocalizationManager.Text("Загружаем врагов...", "Loading enemies..."));
            yield return StartCoroutine(PrepareEnemies());
            loadingScreen?.CompleteStep();

            loadingScreen?.SetStatus(
                LocalizationManager.Text("Загружаем интерфейс...", "Loading interface..."));
            yield return StartCoroutine(PrepareUI());
            loadingScreen?.CompleteStep();

            loadingScreen?.SetStatus(LocalizationManager.Text("Готово!", "Ready!"));
            yield return null;
            loadingScreen?.Close();
        }

        private IEnumerator LoadWorld()
        {
            yield return null;
        }

        private IEnumerator SpawnPlayer()
        {
            yield return null;
        }

        private IEnumerator PrepareEnemies()
        {
            yield return null;
        }

        private IEnumerator PrepareUI()
        {
            yield return null;
        }
    }
}
