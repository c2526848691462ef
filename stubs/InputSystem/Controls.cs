// Stand-in for Unity (not the engine): Input System controls (buttons, keys, 2D vectors).
namespace UnityEngine.InputSystem
{
    /// <summary>One control of a device; the devices reset its per-frame state.</summary>
    public abstract class InputControl
    {
        internal abstract void NextFrame();
        internal abstract object Value { get; }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        public bool isPressed { get; private set; }
        public bool wasPressedThisFrame { get; private set; }

        internal void Set(bool down)
        {
            if (down && !isPressed) wasPressedThisFrame = true;
            isPressed = down;
        }

        internal override void NextFrame() => wasPressedThisFrame = false;
        internal override object Value => isPressed ? 1f : 0f;
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control : InputControl
    {
        private Vector2 _value;

        /// <summary>Adds to this frame's value (mouse motion).</summary>
        internal void Add(float x, float y) => _value += new Vector2(x, y);

        // A delta lasts one frame.
        internal override void NextFrame() => _value = Vector2.zero;
        internal override object Value => _value;
    }
}
