/*
 * Sends scene changes made through LoadScene via LoadingScene and remembers the last gameplay
 * scene. LoadScene stores the requested data in a static field, resets time scale and audio pause,
 * then loads LoadingScene. A sceneLoaded handler sets the cursor for each loaded scene and saves
 * gameplay scene names to PlayerPrefs.
 */
using InitializeScene.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace InitializeScene
{
    public class SceneLoader
    {
        private const string LastSceneKey = "LastScene";

        public static SceneLoadData TargetScene;

        /// <summary>
        /// Returns an empty string when nothing has been saved.
        /// </summary>
        public static string LastSceneName => PlayerPrefs.GetString(LastSceneKey, string.Empty);

        public static void LoadMainMenu()
        {
            LoadScene(Resources.Load<SceneLoadData>("MainMenuSceneLoadData"));
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            // Removing before adding keeps the handler registered only once, even if Initialize
            // runs again.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            bool gameplayScene = scene.name is "Game" or "Level1" or "Level2" or "LowPolyOfficeProps_LiteScene" or "Scene3";
            Cursor.lockState = gameplayScene ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !gameplayScene;

            // Only gameplay scenes are remembered; Game is skipped while GameSlideshow reports the
            // examiner sequence pending, so the previously saved name stays.
            if (!gameplayScene || (scene.name == "Game" && GameSlideshow.IsExaminerSequencePending))
                return;
            
            PlayerPrefs.SetString(LastSceneKey, scene.name);
            PlayerPrefs.Save();
        }

        public static void LoadScene(SceneLoadData sceneData)
        {
            if (sceneData == null)
            {
                Debug.LogError("SceneLoadData is missing.");
                return;
            }

            TargetScene = sceneData;
            // Restores normal time and unpauses audio in case the previous scene paused them.
            Time.timeScale = 1f;
            AudioListener.pause = false;
            SceneManager.LoadScene("LoadingScene");
        }
    }
}
