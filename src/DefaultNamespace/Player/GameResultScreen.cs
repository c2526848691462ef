using System;
using DefaultNamespace.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem.UI;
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
            if (instance == null) return;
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
            var canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Above the HUDs and banners, below the pause menu.
            canvas.sortingOrder = 90;
            var scaler = GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            // Buttons need an EventSystem; one dies with the screen when the scene has none.
            if (EventSystem.current == null)
            {
                var eventSystem = new GameObject("Result EventSystem", typeof(EventSystem));
                eventSystem.transform.SetParent(transform, false);
                eventSystem.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }
            var blur = gameObject.AddComponent<UiPanelBlur>();
            blur.Initialize(gameObject);
            blur.Open();

            var window = new GameObject("Result Window", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            window.SetParent(transform, false);
            window.sizeDelta = new Vector2(760f, 460f);
            window.GetComponent<Image>().color = new Color(0.06f, 0.10f, 0.15f, 0.95f);

            AddText(window, "Title", 150f, 700f, 80f, 54f, title);
            AddText(window, "Message", 50f, 700f, 110f, 32f, message).textWrappingMode = TextWrappingModes.Normal;
            AddButton(window, "Continue", -80f, LocalizationManager.Text("Продолжить", "Continue"), Continue);
            AddText(window, "Hint", -170f, 700f, 40f, 24f, LocalizationManager.Text("Enter — продолжить", "Enter — continue"));
        }

        private static TMP_Text AddText(Transform parent, string name, float y, float width, float height, float size, string caption)
        {
            var text = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            var rect = (RectTransform)text.transform;
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(0f, y);
            rect.sizeDelta = new Vector2(width, height);
            text.font = TMP_Settings.defaultFontAsset;
            text.fontSize = size;
            text.color = Color.white;
            text.alignment = TextAlignmentOptions.Center;
            text.text = caption;
            text.raycastTarget = false;
            return text;
        }

        private static void AddButton(Transform parent, string name, float y, string caption, UnityAction action)
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            var rect = (RectTransform)button.transform;
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(0f, y);
            rect.sizeDelta = new Vector2(380f, 64f);
            var image = button.GetComponent<Image>();
            UiVisuals.StyleButton(image);
            button.targetGraphic = image;
            button.onClick.AddListener(action);
            AddText(rect, "Label", 0f, 360f, 60f, 28f, caption).color = new Color(0.04f, 0.08f, 0.12f);
        }
    }
}
