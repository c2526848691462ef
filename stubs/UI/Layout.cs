// Stand-in for Unity (not the engine): ScrollRect, RectMask2D and AspectRatioFitter (settings only, no layout).
namespace UnityEngine.UI
{
    /// <summary>
    /// This stub only holds settings and never scrolls its content, unlike Unity's ScrollRect.
    /// </summary>
    public class ScrollRect : Behaviour
    {
        public enum MovementType { Elastic, Clamped }

        public RectTransform viewport { get; set; }
        public RectTransform content { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; }
        public float scrollSensitivity { get; set; } = 1f;
    }

    public class RectMask2D : Behaviour
    {
    }

    public class AspectRatioFitter : Behaviour
    {
        public enum AspectMode { None, EnvelopeParent }

        public AspectMode aspectMode { get; set; }
        public float aspectRatio { get; set; } = 1f;
    }
}
