/*
 * Runs in the loading scene. It starts the loading bar with the target scene's InitializationSteps
 * plus one and loads that scene asynchronously with activation held back. It then completes its
 * own step and lets the scene activate.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using DefaultNamespace.Localization;
namespace InitializeScene
{
    public class LevelLoad : MonoBehaviour
    {
        IEnumerator Start()
        {
            var target = SceneLoader.TargetScene;
            // The extra step belongs to this loader. For example, InitializationSteps 4 gives 5
            // steps, and this loader's step fills the bar to 0.2.
            var steps = target.InitializationSteps + 1;
            LoadingScreen.Instance.Begin(steps);
            LoadingScreen.Instance.SetStatus(LocalizationManager.Text("Загружаем игру...", "Loading game..."));

            var operation = SceneManager.LoadSceneAsync(target.SceneName);
            // While activation is disabled, Unity holds progress at 0.9, so the loop waits for
            // that value rather than 1.
            operation.allowSceneActivation = false;
            while (operation.progress < .9f) yield return null;
            LoadingScreen.Instance.CompleteStep();
            LoadingScreen.Instance.SetStatus(LocalizationManager.Text("Загружаем игру...", "Loading game..."));
            operation.allowSceneActivation = true;
        }
    }
}
