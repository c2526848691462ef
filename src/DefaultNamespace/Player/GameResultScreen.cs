using System;
using DefaultNamespace.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace.Player
{
    /// <summary>
    /// Victory or defeat overlay with one way on: the Continue button or the Continue action
    /// (Enter). It dies with its scene, so the next scene starts without it.
    /// </summary>
    public sealed class GameResultScreen : MonoBehaviour
    {
        private static GameResultScreen instance;
        private Action onContinue;

        public static bool IsVisible => instance != null;

        public static void ShowVictory(Action onContinue, string russian, string english)
            => Show(onContinue, LocalizationManager.Text("Победа!", "Victory!"), LocalizationManager.Text(russian, english));

        internal static void ShowDefeat(Action onContinue)
            => Show(onContinue, LocalizationManager.Text("Поражение", "Defeat"),
                LocalizationManager.Text("Тюлень повержен. Попробуй ещё раз!", "The seal has fallen. Try again!"));

        public static void Continue()
        {
            // Nothing goes on behind the pause menu.
            if (instance == null || GamePauseMenu.IsPaused) return;
            // The screen is forgotten before the action runs, so a second press does nothing.
            Action next = instance.onContinue;
            Destroy(instance.gameObject);
            instance = null;
            next?.Invoke();
        }

        private static void Show(Action onContinue, string title, string message)
        {
            // A newer result replaces the one showing; only the newest continue runs.
            if (instance != null) Destroy(instance.gameObject);
            instance = new GameObject("Result Screen", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler),
                typeof(GraphicRaycaster), typeof(GameResultScreen)).GetComponent<GameResultScreen>();
            instance.onContinue = onContinue;
            instance.BuildUi(title, message);
            // The button needs a free cursor; the next scene's load sets it again.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        private void BuildUi(string title, string message)
        {
            // Above the HUDs and banners, below the pause menu.
            var window = UiVisuals.BuildOverlay(gameObject, 90, new Vector2(760f, 460f));

            UiVisuals.OverlayText(window, "Title", 150f, 700f, 80f, 54f, title);
            UiVisuals.OverlayText(window, "Message", 50f, 700f, 110f, 32f, message).textWrappingMode = TMPro.TextWrappingModes.Normal;
            UiVisuals.OverlayButton(window, "Continue", -80f, LocalizationManager.Text("Продолжить", "Continue"), Continue);
            UiVisuals.OverlayText(window, "Hint", -170f, 700f, 40f, 24f, LocalizationManager.Text("Enter — продолжить", "Enter — continue"));
        }
    }
}
