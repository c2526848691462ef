using UnityEngine;
using UnityEngine.UI;

namespace DefaultNamespace
{
    /// <summary>
    /// Shared button styling; each sprite is built from its texture once and then reused.
    /// </summary>
    public static class UiVisuals
    {
        private static Sprite buttonSprite;
        private static Sprite closeSprite;

        public static void StyleButton(Image image, bool close = false)
        {
            if (image == null) return;

            Sprite sprite = close ? closeSprite : buttonSprite;
            // A missing texture leaves the cache null, so the load is tried again on the next call
            // and the image keeps its current look.
            if (sprite == null)
            {
                Texture2D texture = Resources.Load<Texture2D>(close ? "Menu/Close" : "Menu/Button");
                if (texture != null)
                    sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
                if (close) closeSprite = sprite; else buttonSprite = sprite;
            }
            if (sprite == null) return;

            image.sprite = sprite;
            image.type = Image.Type.Simple;
            // Only the close icon keeps its aspect ratio; regular buttons stretch to fill their
            // rectangle.
            image.preserveAspect = close;
            image.color = Color.white;
        }
    }
}
