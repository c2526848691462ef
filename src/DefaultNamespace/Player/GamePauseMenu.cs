using DefaultNamespace.Localization;
using InitializeScene;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.InputSystem.UI;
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
            // Escape also closes the shrimp's dossier; the same press must not pause over it.
            else if (!DefaultNamespace.Dialogue.ShrimpDialogueScreen.IsOpen)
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
            var canvas = GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Above the HUDs, banners and the result screen.
            canvas.sortingOrder = 100;
            var scaler = GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            // Buttons need an EventSystem; one dies with the menu when the scene has none.
            if (EventSystem.current == null)
            {
                var eventSystem = new GameObject("Pause EventSystem", typeof(EventSystem));
                eventSystem.transform.SetParent(transform, false);
                eventSystem.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }
            var blur = gameObject.AddComponent<UiPanelBlur>();
            blur.Initialize(gameObject);
            blur.Open();

            var window = new GameObject("Pause Window", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            window.SetParent(transform, false);
            window.sizeDelta = new Vector2(560f, 400f);
            window.GetComponent<Image>().color = new Color(0.06f, 0.10f, 0.15f, 0.95f);

            AddText(window, "Title", 120f, 480f, 80f, 50f, LocalizationManager.Text("Пауза", "Paused"));
            AddButton(window, "Continue", 0f, LocalizationManager.Text("Продолжить", "Continue"), Close);
            AddButton(window, "Main Menu", -100f, LocalizationManager.Text("Главное меню", "Main menu"), GoToMainMenu);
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
