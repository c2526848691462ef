/*
 * Shared styling and construction helpers for generated UI. StyleButton applies one of two
 * sprites, which are loaded from Resources on first use and cached in static fields. BuildOverlay,
 * OverlayText and OverlayButton build a centred overlay window, with labels and buttons positioned
 * by their y offset from the window's centre.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace DefaultNamespace
{
    public static class UiVisuals
    {
        /// <summary>
        /// Each field caches one kind of sprite; when the texture is missing the field stays null,
        /// so the load is tried again on the next call.
        /// </summary>
        private static Sprite buttonSprite;
        private static Sprite closeSprite;

        public static void StyleButton(Image image, bool close = false)
        {
            if (image == null) return;

            Sprite sprite = close ? closeSprite : buttonSprite;
            if (sprite == null)
            {
                Texture2D texture = Resources.Load<Texture2D>(close ? "Menu/Close" : "Menu/Button");
                if (texture != null)
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
                if (close) closeSprite = sprite; else buttonSprite = sprite;
            }
            // When the texture cannot be found, the image is left unchanged.
            if (sprite == null) return;

            image.sprite = sprite;
            image.type = Image.Type.Simple;
            // Only the close icon keeps its aspect ratio; regular buttons stretch to their rect.
            image.preserveAspect = close;
            image.color = Color.white;
        }
        /// <summary>
        /// Fills an overlay root (Canvas, CanvasScaler, GraphicRaycaster) as the pause menu and the result
        /// screen use it: on top of the HUDs, opened over the blurred backdrop, with a dark centred window.
        /// </summary>
        internal static RectTransform BuildOverlay(GameObject root, int sortingOrder, Vector2 windowSize)
        {
            // root must already carry a Canvas and a CanvasScaler, since GetComponent returns null
            // otherwise.
            var canvas = root.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = sortingOrder;
            var scaler = root.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Scales the overlay relative to a 1920 by 1080 layout.
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            // Buttons need an EventSystem; one dies with the overlay when the scene has none.
            if (EventSystem.current == null)
            {
                var eventSystem = new GameObject("Overlay EventSystem", typeof(EventSystem));
                eventSystem.transform.SetParent(root.transform, false);
                eventSystem.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();
            }
            // The blur is set up on the root itself and opened at once.
            var blur = root.AddComponent<UiPanelBlur>();
            blur.Initialize(root);
            blur.Open();

            // A new RectTransform keeps its default centre anchors, so the window is centred on
            // the overlay at the requested size.
            var window = new GameObject("Window", typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
            window.SetParent(root.transform, false);
            window.sizeDelta = windowSize;
            window.GetComponent<Image>().color = new Color(0.06f, 0.10f, 0.15f, 0.95f);
            return window;
        }

        /// <summary>A centred white label, y measured up from the parent's centre.</summary>
        internal static TMP_Text OverlayText(Transform parent, string name, float y, float width, float height, float size, string caption)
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

        internal static void OverlayButton(Transform parent, string name, float y, string caption, UnityAction action)
        {
            var button = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            var rect = (RectTransform)button.transform;
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(0f, y);
            rect.sizeDelta = new Vector2(380f, 64f);
            var image = button.GetComponent<Image>();
            StyleButton(image);
            button.targetGraphic = image;
            button.onClick.AddListener(action);
            // The label is 360 by 60 inside the 380 by 64 button and is recoloured dark in place
            // of the white that OverlayText sets.
            OverlayText(rect, "Label", 0f, 360f, 60f, 28f, caption).color = new Color(0.04f, 0.08f, 0.12f);
        }
    }
}
