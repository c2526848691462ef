using DefaultNamespace.Localization;
using InitializeScene;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace.Player
{
    /// <summary>
    /// Pause overlay built on open and destroyed on close. It is not kept across loads, so a scene
    /// change leaves the game unpaused (SceneLoader resets time and sound).
    /// </summary>
    public sealed class GamePauseMenu : MonoBehaviour
    {
        private static GamePauseMenu instance;

        private float previousTimeScale;
        private bool previousAudioPause;
        private CursorLockMode previousLock;
        private bool previousCursorVisible;

        /// <summary>Unity null makes this false once the menu is destroyed with its scene.</summary>
        public static bool IsPaused => instance != null;

        public static void Toggle()
        {
            if (instance != null) instance.Close();
            // Escape also closes the shrimp's dossier; the same press must not pause over it. Nor
            // does it pause over a loading screen, so a load always runs to its end.
            else if (!DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen && LoadingScreen.Instance == null)
                new GameObject("Pause Menu", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler),
                    typeof(GraphicRaycaster), typeof(GamePauseMenu));
        }

        private void Awake()
        {
            instance = this;
            // Everything is saved as it was, so closing puts back exactly that.
            previousTimeScale = Time.timeScale;
            previousAudioPause = AudioListener.pause;
            previousLock = Cursor.lockState;
            previousCursorVisible = Cursor.visible;
            Time.timeScale = 0f;
            AudioListener.pause = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            BuildUi();
        }

        private void Close()
        {
            Time.timeScale = previousTimeScale;
            AudioListener.pause = previousAudioPause;
            Cursor.lockState = previousLock;
            Cursor.visible = previousCursorVisible;
            // Cleared now because Destroy only acts at the end of the frame.
            instance = null;
            Destroy(gameObject);
        }

        private void GoToMainMenu()
        {
            Close();
            SceneLoader.LoadMainMenu();
        }

        private void BuildUi()
        {
            // Above the HUDs, banners and the result screen.
            var window = UiVisuals.BuildOverlay(gameObject, 100, new Vector2(560f, 400f));

            UiVisuals.OverlayText(window, "Title", 120f, 480f, 80f, 50f, LocalizationManager.Text("Пауза", "Paused"));
            UiVisuals.OverlayButton(window, "Continue", 0f, LocalizationManager.Text("Продолжить", "Continue"), Close);
            UiVisuals.OverlayButton(window, "Main Menu", -100f, LocalizationManager.Text("Главное меню", "Main menu"), GoToMainMenu);
        }
    }
}
