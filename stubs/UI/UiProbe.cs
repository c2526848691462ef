// Stand-in for Unity (not the engine): the host's hand and eyes on the UI (click, drag, describe what is shown).
using System.Collections.Generic;
using System.Globalization;
using TMPro;

namespace UnityEngine.UI
{
    /// <summary>
    /// Not Unity API: lets the host press a button or drag a slider by object name, as the user
    /// would, and lists what the active canvases show.
    /// </summary>
    public static class UiProbe
    {
        /// <summary>Invokes onClick of the clickable button with that object name; false if none.</summary>
        public static bool Click(string objectName)
        {
            Button button = Reachable<Button>(objectName);
            if (button == null) return false;
            button.onClick.Invoke();
            return true;
        }

        /// <summary>Sets the value of the draggable slider with that object name; false if none.</summary>
        public static bool Drag(string sliderName, float value)
        {
            Slider slider = Reachable<Slider>(sliderName);
            if (slider == null) return false;
            slider.value = value;
            return true;
        }

        /// <summary>
        /// Per shown root canvas ("canvas: name"), in hierarchy order: "text: ...",
        /// "button: name [label]", "slider: name = value" and "bar: frame fill" for Images named Fill.
        /// </summary>
        public static IEnumerable<string> Describe()
        {
            var lines = new List<string>();
            foreach (Canvas canvas in Engine.FindAll<Canvas>())
            {
                if (!IsShownRoot(canvas)) continue;
                lines.Add("canvas: " + canvas.gameObject.name);
                Describe(canvas.transform, lines);
            }
            return lines;
        }

        // The last-made control of that name that is active, interactable, under enabled canvases
        // and under no CanvasGroup that blocks input.
        private static T Reachable<T>(string objectName) where T : Selectable
        {
            T found = null;
            foreach (T control in Engine.FindAll<T>())
            {
                if (control.gameObject.name == objectName && control.isActiveAndEnabled && control.interactable && CanReach(control.transform))
                    found = control;
            }
            return found;
        }

        private static bool CanReach(Transform item)
        {
            bool onCanvas = false;
            for (Transform t = item; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null)
                {
                    if (!canvas.enabled) return false;
                    onCanvas = true;
                }
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && (!group.interactable || !group.blocksRaycasts)) return false;
            }
            return onCanvas;
        }

        // An enabled canvas with no canvas above it (a nested one is listed with its root) and no
        // fully faded CanvasGroup on it or above it.
        private static bool IsShownRoot(Canvas canvas)
        {
            if (!canvas.enabled) return false;
            for (Transform t = canvas.transform; t != null; t = t.parent)
            {
                if (t != canvas.transform && t.GetComponent<Canvas>() != null) return false;
                if (IsFaded(t)) return false;
            }
            return true;
        }

        private static bool IsFaded(Transform t)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            return group != null && group.enabled && group.alpha <= 0f;
        }

        // A button or slider is one line (its label and fill included); other objects list their
        // text and bar fill, then their active children.
        private static void Describe(Transform t, List<string> lines)
        {
            GameObject go = t.gameObject;
            Canvas nested = go.GetComponent<Canvas>();
            if ((nested != null && !nested.enabled) || IsFaded(t)) return;

            Slider slider = go.GetComponent<Slider>();
            if (slider != null && slider.enabled)
            {
                lines.Add($"slider: {go.name} = {Number(slider.value)}");
                return;
            }
            Button button = go.GetComponent<Button>();
            if (button != null && button.enabled)
            {
                TMP_Text label = go.GetComponentInChildren<TMP_Text>();
                lines.Add(label != null && label.enabled && !string.IsNullOrEmpty(label.text)
                    ? $"button: {go.name} [{label.text}]"
                    : $"button: {go.name}");
                return;
            }
            TMP_Text text = go.GetComponent<TMP_Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
                lines.Add("text: " + text.text);
            Image image = go.GetComponent<Image>();
            if (image != null && image.enabled && go.name == "Fill" && t.parent != null && image.rectTransform != null)
                lines.Add($"bar: {t.parent.gameObject.name} {Number(image.rectTransform.anchorMax.x)}");

            foreach (Transform child in t)
                if (child.gameObject.activeInHierarchy) Describe(child, lines);
        }

        private static string Number(float value)
            => System.Math.Round(value, 2).ToString(CultureInfo.InvariantCulture);
    }
}
