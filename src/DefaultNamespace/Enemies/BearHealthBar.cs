/*
 * Shows a bear's health as a bar on a small world-space canvas made in Awake as a child of the
 * bear. Start places it once above the highest point of the bear's renderers and sets the first
 * value. While enabled it listens to the bear's HealthChanged event, narrowing the fill to match
 * and hiding the canvas at zero. Each LateUpdate it turns the canvas to match the main camera.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace.Enemies
{
    /// <summary>
    /// World-space red health bar shown above a bear.
    /// </summary>
    [RequireComponent(typeof(BearEnemy))]
    public sealed class BearHealthBar : MonoBehaviour
    {
        [SerializeField, Min(0f)] float heightPadding = 0.4f;

        BearEnemy bear;
        Canvas canvas;
        RectTransform fill;

        void Awake()
        {
            bear = GetComponent<BearEnemy>();
            CreateBar();
        }

        /// <summary>
        /// OnEnable runs after Awake, so bear is already set; the handler is removed again in
        /// OnDisable.
        /// </summary>
        void OnEnable() { bear.HealthChanged += UpdateHealth; }

        void Start()
        {
            PlaceAboveBear();
            // HealthChanged only fires on damage, so the starting value is pushed by hand.
            UpdateHealth(bear.CurrentHealth, bear.MaxHealth);
        }

        void OnDisable() { bear.HealthChanged -= UpdateHealth; }

        void LateUpdate()
        {
            // Copying the camera's rotation keeps the bar parallel to the view plane from any
            // angle.
            if (Camera.main != null) canvas.transform.rotation = Camera.main.transform.rotation;
        }

        void CreateBar()
        {
            // A small world-space canvas with a background and a fill image.
            var root = new GameObject("Bear Health Bar", typeof(RectTransform), typeof(Canvas));
            root.transform.SetParent(transform, false);
            canvas = root.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.WorldSpace;
            canvas.overrideSorting = true; canvas.sortingOrder = 10;
            var rootRect = (RectTransform)root.transform;
            rootRect.sizeDelta = new Vector2(180f, 18f);
            // The 180 by 18 canvas scaled by 0.01 measures 1.8 by 0.18 units in the bear's local
            // space.
            rootRect.localScale = Vector3.one * 0.01f;

            var background = new GameObject("Background", typeof(RectTransform), typeof(Image));
            background.transform.SetParent(rootRect, false);
            var backgroundRect = (RectTransform)background.transform;
            backgroundRect.anchorMin = Vector2.zero; backgroundRect.anchorMax = Vector2.one;
            backgroundRect.offsetMin = Vector2.zero; backgroundRect.offsetMax = Vector2.zero;
            var outline = background.GetComponent<Image>();
            outline.color = new Color(0.08f, 0.08f, 0.08f, 0.8f); outline.raycastTarget = false;

            var fillObject = new GameObject("Fill", typeof(RectTransform), typeof(Image));
            fillObject.transform.SetParent(backgroundRect, false);
            fill = (RectTransform)fillObject.transform;
            fill.anchorMin = Vector2.zero; fill.anchorMax = Vector2.one;
            // The 2 unit inset leaves a dark border of background around the fill.
            fill.offsetMin = new Vector2(2f, 2f); fill.offsetMax = new Vector2(-2f, -2f);
            var fillImage = fillObject.GetComponent<Image>();
            fillImage.color = new Color(0.75f, 0.16f, 0.12f); fillImage.raycastTarget = false;
        }

        void PlaceAboveBear()
        {
            float top = transform.position.y + 2.5f;
            // The top sits at least 2.5 units above the pivot and is raised to the highest
            // renderer bound; it is set only once, so later animation does not move the bar.
            foreach (var renderer in GetComponentsInChildren<Renderer>()) top = Mathf.Max(top, renderer.bounds.max.y);
            canvas.transform.position = new Vector3(transform.position.x, top + heightPadding, transform.position.z);
        }

        void UpdateHealth(float current, float maximum)
        {
            if (canvas == null || fill == null) return;
            // At zero health the whole canvas is hidden.
            canvas.enabled = current > 0f;
            // The fill's width comes from anchorMax x: 40 of 80 health gives 0.5, so the fill
            // spans half the bar.
            fill.anchorMax = new Vector2(Mathf.Clamp01(current / maximum), 1f);
        }
    }
}
