using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    /// <summary>
    /// Shows a panel over a dimmed backdrop with a short fade-in. The fade counts unscaled time,
    /// so a panel opened while the game is paused still appears.
    /// </summary>
    public sealed class UiPanelBlur : MonoBehaviour
    {
        private const float FadeDuration = 0.15f;

        private GameObject panel;
        private CanvasGroup group;

        public bool IsOpenOrOpening { get; private set; }

        public void Initialize(GameObject target)
        {
            panel = target;
            group = panel.GetComponent<CanvasGroup>();
            if (group == null) group = panel.AddComponent<CanvasGroup>();

            // The backdrop is the panel's first child, so it draws behind everything the panel
            // holds. It catches no clicks, so controls beside the panel stay usable.
            var backdrop = new GameObject("Backdrop", typeof(RectTransform), typeof(Image));
            var rect = (RectTransform)backdrop.transform;
            rect.SetParent(panel.transform, false);
            rect.SetAsFirstSibling();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = rect.offsetMax = Vector2.zero;
            var image = backdrop.GetComponent<Image>();
            image.color = new Color(0.02f, 0.04f, 0.06f, 0.55f);
            image.raycastTarget = false;
        }

        public void Open()
        {
            // Reopening an open panel (a page change) does not fade it in again.
            if (!IsOpenOrOpening) group.alpha = 0f;
            IsOpenOrOpening = true;
            panel.SetActive(true);
        }

        public void Close()
        {
            IsOpenOrOpening = false;
            panel.SetActive(false);
        }

        private void Update()
        {
            if (IsOpenOrOpening && group.alpha < 1f)
                group.alpha = Mathf.Min(1f, group.alpha + Time.unscaledDeltaTime / FadeDuration);
        }
    }
}
