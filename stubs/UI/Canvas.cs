// Stand-in for Unity (not the engine): Canvas, CanvasGroup, CanvasScaler and GraphicRaycaster.
namespace UnityEngine
{
    /// <summary>Root of a UI; when disabled, nothing under it is shown or clicked.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
    }

    /// <summary>Fades and blocks the UI under it.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
        public float matchWidthOrHeight { get; set; }
    }

    /// <summary>Lets clicks reach the canvas's graphics; UiProbe does the clicking.</summary>
    public class GraphicRaycaster : Behaviour
    {
    }
}
