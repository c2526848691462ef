/*
 * Builds its own screen-space overlay canvas in Awake, showing the Examiner's name over a health
 * bar, and keeps the bar in step with the ExaminerBoss on the same object. OnEnable subscribes to
 * HealthChanged and applies the current values at once. OnDisable unsubscribes, and OnDestroy
 * removes the canvas. The bar's width is set by the fill's right anchor, so health maps directly
 * onto a fraction of the background.
 */
using DefaultNamespace.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace.Enemies
{
    /// <summary>The Examiner's health bar at the bottom of the screen, as OrcaBossHud's.</summary>
    [RequireComponent(typeof(ExaminerBoss))]
    public sealed class ExaminerBossHud : MonoBehaviour
    {
        private ExaminerBoss boss;
        private GameObject canvasObject;
        private RectTransform healthFill;

        private void Awake()
        {
            boss = GetComponent<ExaminerBoss>();
            CreateUi();
        }

        private void OnEnable()
        {
            boss.HealthChanged += UpdateHealth;
            // Awake has already built the UI, so healthFill is set here. The direct call shows the
            // right bar without waiting for a change.
            UpdateHealth(boss.CurrentHealth, boss.MaxHealth);
        }

        private void OnDisable() => boss.HealthChanged -= UpdateHealth;

        /// <summary>The canvas is a root object, so it goes with the boss explicitly.</summary>
        private void OnDestroy()
        {
            if (canvasObject != null) Destroy(canvasObject);
        }

        private void UpdateHealth(float current, float maximum)
        {
            // Worked: 150 of 300 gives anchorMax.x 0.5, so the fill covers the left half of the
            // background, less its 3 px inset. Values above the maximum clamp to a full bar.
            healthFill.anchorMax = new Vector2(Mathf.Clamp01(current / maximum), 1f);
            // Nothing here turns the canvas back on if health later rises.
            if (current <= 0f) canvasObject.SetActive(false);
        }

        private void CreateUi()
        {
            canvasObject = new GameObject("Examiner Boss HUD", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            var canvas = canvasObject.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Draws over overlay canvases that have a lower sorting order.
            canvas.sortingOrder = 20;
            var scaler = canvasObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);

            // An 800 x 90 panel 35 px above the bottom edge: the name over a 28 px bar.
            var panel = new GameObject("Boss Health", typeof(RectTransform)).GetComponent<RectTransform>();
            panel.SetParent(canvasObject.transform, false);
            panel.anchorMin = panel.anchorMax = panel.pivot = new Vector2(0.5f, 0f);
            panel.anchoredPosition = new Vector2(0f, 35f);
            panel.sizeDelta = new Vector2(800f, 90f);

            // The name takes the panel's top 54 percent, about 49 of its 90 px. The background
            // takes the bottom 31 percent, about 28 px.
            var label = Stretched<TextMeshProUGUI>(panel, "Name", new Vector2(0f, 0.46f), Vector2.one, 0f);
            label.font = TMP_Settings.defaultFontAsset;
            label.fontSize = 29f;
            label.alignment = TextAlignmentOptions.Center;
            label.color = Color.white;
            label.text = LocalizationManager.Text("ПРОВЕРЯЮЩИЙ", "THE EXAMINER");

            var background = Stretched<Image>(panel, "Background", Vector2.zero, new Vector2(1f, 0.31f), 0f);
            background.color = new Color(0.15f, 0.08f, 0.04f, 0.95f);
            var fill = Stretched<Image>(background.rectTransform, "Fill", Vector2.zero, Vector2.one, 3f);
            fill.color = new Color(0.86f, 0.45f, 0.12f);
            healthFill = fill.rectTransform;
        }

        /// <summary>A child graphic stretched between the anchors, inset by the given margin.</summary>
        private static T Stretched<T>(Transform parent, string name, Vector2 anchorMin, Vector2 anchorMax, float inset) where T : Graphic
        {
            var graphic = new GameObject(name, typeof(RectTransform), typeof(T)).GetComponent<T>();
            RectTransform rect = graphic.rectTransform;
            rect.SetParent(parent, false);
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            // A positive offsetMin and a negative offsetMax pull every edge inward by inset, so 3
            // leaves a 3 px rim of background around the fill.
            rect.offsetMin = new Vector2(inset, inset);
            rect.offsetMax = new Vector2(-inset, -inset);
            // Turned off so the HUD never takes pointer clicks.
            graphic.raycastTarget = false;
            return graphic;
        }
    }
}
