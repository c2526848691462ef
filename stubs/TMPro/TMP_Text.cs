// Stand-in for Unity (not the engine): TextMeshPro's text components, settings, font asset and enums.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A text graphic; the text and its settings are kept as state, nothing is drawn.</summary>
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public TextWrappingModes textWrappingMode { get; set; } = TextWrappingModes.Normal;
        public TextOverflowModes overflowMode { get; set; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public static class TMP_Settings
    {
        private static TMP_FontAsset font;

        // One shared font asset, made on first use.
        public static TMP_FontAsset defaultFontAsset => font ??= new TMP_FontAsset { name = "Default Font" };
    }

    public enum TextAlignmentOptions { TopLeft, MidlineLeft, Center }

    public enum FontStyles { Normal, Bold }

    public enum TextWrappingModes { NoWrap, Normal }

    public enum TextOverflowModes { Overflow, Ellipsis }
}
