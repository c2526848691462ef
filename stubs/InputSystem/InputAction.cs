// Stand-in for Unity (not the engine): Input System actions, their bindings and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal CallbackContext(InputAction action, bool performed, object value)
            {
                this.action = action;
                this.performed = performed;
                this.value = value;
            }

            public InputAction action { get; }
            public bool performed { get; }
            internal object value { get; }

            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }

        private readonly bool _isButton;
        // The value at rest: a Vector2 for Vector2 actions, else a float.
        private readonly object _zero;
        private object _value;
        // Whether performed fired since the last cancel.
        private bool _performed;
        internal readonly List<Binding> bindings = new List<Binding>();

        internal InputAction(string name, bool isButton, string expectedControlType)
        {
            this.name = name;
            _isButton = isButton;
            _zero = expectedControlType == "Vector2" ? Vector2.zero : (object)0f;
            _value = _zero;
        }

        public string name { get; }
        public bool enabled { get; private set; }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public TValue ReadValue<TValue>() where TValue : struct => _value is TValue v ? v : default;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            _performed = false;
            // A button already held does not count as a press; a held Value input (WASD) reports
            // on the next frame, as Unity's initial state check does.
            _value = _isButton ? Read() : _zero;
            InputSystem.enabledActions.Add(this);
        }

        public void Disable()
        {
            if (!enabled) return;
            enabled = false;
            _value = _zero;
            InputSystem.enabledActions.Remove(this);
        }

        /// <summary>Reads the bindings and fires performed or canceled (once a frame).</summary>
        internal void Update()
        {
            var previous = _value;
            _value = Read();
            bool was = IsActuated(previous), now = IsActuated(_value);
            if (_isButton)
            {
                if (now && !was) Fire(true);
                else if (!now && was && _performed) Fire(false);
            }
            else if (!Equals(previous, _value)) Fire(now);
        }

        private void Fire(bool perform)
        {
            var context = new CallbackContext(this, perform, _value);
            // Leaving rest starts the action before it performs, as Unity's phases go.
            if (perform && !_performed) started?.Invoke(context);
            _performed = perform;
            (perform ? performed : canceled)?.Invoke(context);
        }

        // The strongest binding of the action's value type wins, as Unity resolves conflicts.
        private object Read()
        {
            object value = _zero;
            float best = 0f;
            foreach (var binding in bindings)
            {
                var read = binding.Read();
                if (read == null || read.GetType() != _zero.GetType()) continue;
                float magnitude = Magnitude(read);
                if (magnitude > best)
                {
                    best = magnitude;
                    value = read;
                }
            }
            return value;
        }

        private bool IsActuated(object value) => _isButton ? Magnitude(value) >= 0.5f : Magnitude(value) > 0f;

        private static float Magnitude(object value) => value switch
        {
            float f => Math.Abs(f),
            Vector2 v => v.magnitude,
            _ => 0f
        };
    }

    /// <summary>One binding of an action: a control path, or a 2D-vector composite of four keys.</summary>
    internal sealed class Binding
    {
        private readonly string _path;
        private readonly bool _isComposite;
        private readonly List<(string part, string path)> _parts = new List<(string, string)>();

        internal Binding(string path, bool isComposite)
        {
            _path = path;
            _isComposite = isComposite;
        }

        internal void AddPart(string part, string path) => _parts.Add((part, path));

        internal object Read()
        {
            if (!_isComposite) return Control(_path)?.Value;
            // 2DVector, mode DigitalNormalized: opposite keys cancel, diagonals have length 1.
            return new Vector2(Pressed("right") - Pressed("left"), Pressed("up") - Pressed("down")).normalized;
        }

        private float Pressed(string part)
        {
            foreach (var (name, path) in _parts)
                if (name == part && Control(path) is ButtonControl button && button.isPressed) return 1f;
            return 0f;
        }

        // "<Keyboard>/w" -> Keyboard.current's "w" control.
        private static InputControl Control(string path)
        {
            int slash = path.IndexOf('/');
            if (slash < 0) return null;
            InputDevice device = path.Substring(0, slash) switch
            {
                "<Keyboard>" => Keyboard.current,
                "<Mouse>" => Mouse.current,
                _ => null
            };
            return device?[path.Substring(slash + 1)];
        }
    }
}
