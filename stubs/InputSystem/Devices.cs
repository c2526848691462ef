// Stand-in for Unity (not the engine): Input System devices (keyboard, mouse).
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>A device: its controls by path name ("w", "space", "leftButton", "delta").</summary>
    public abstract class InputDevice
    {
        private readonly Dictionary<string, InputControl> _controls = new Dictionary<string, InputControl>();

        protected T Add<T>(string path) where T : InputControl, new()
        {
            var control = new T();
            _controls[path] = control;
            return control;
        }

        internal InputControl this[string path] => _controls.TryGetValue(path, out var control) ? control : null;

        internal void NextFrame()
        {
            foreach (var control in _controls.Values) control.NextFrame();
        }
    }

    public class Keyboard : InputDevice
    {
        private static Keyboard _current;
        public static Keyboard current => _current ??= new Keyboard();

        public KeyControl eKey { get; }
        public KeyControl wKey { get; }
        public KeyControl spaceKey { get; }
        public KeyControl enterKey { get; }
        public KeyControl escapeKey { get; }

        /// <summary>
        /// This stub has only these nine keys, unlike Unity's Keyboard, which has a control for
        /// every key, so any other path gives null here.
        /// </summary>
        private Keyboard()
        {
            eKey = Add<KeyControl>("e");
            wKey = Add<KeyControl>("w");
            spaceKey = Add<KeyControl>("space");
            enterKey = Add<KeyControl>("enter");
            escapeKey = Add<KeyControl>("escape");
            // Reached only through bindings and the host, by path.
            foreach (var path in new[] { "a", "s", "d", "leftShift" }) Add<KeyControl>(path);
        }

        internal static void Reset() => _current = new Keyboard();
    }

    public class Mouse : InputDevice
    {
        private static Mouse _current;
        public static Mouse current => _current ??= new Mouse();

        public ButtonControl leftButton { get; }
        public Vector2Control delta { get; }

        private Mouse()
        {
            leftButton = Add<ButtonControl>("leftButton");
            delta = Add<Vector2Control>("delta");
        }

        internal static void Reset() => _current = new Mouse();
    }
}
