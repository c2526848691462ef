// Stand-in for Unity (not the engine): the Input System's frame update and the host's way to feed keys and mouse.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    internal static class InputSystem
    {
        internal static readonly List<InputAction> enabledActions = new List<InputAction>();
        // The host's device changes in order; a change is one of: key down/up, or a mouse motion (key null).
        private static readonly List<(string key, bool down, float dx, float dy)> queue = new List<(string, bool, float, float)>();

        internal static void Enqueue(string key, bool down, float dx = 0f, float dy = 0f) => queue.Add((key, down, dx, dy));

        internal static ButtonControl Button(string key) =>
            (Keyboard.current[key] ?? Mouse.current[key]) as ButtonControl;

        /// <summary>Start of a frame: apply queued device changes, then let enabled actions fire.</summary>
        internal static void FrameUpdate()
        {
            Keyboard.current.NextFrame();
            Mouse.current.NextFrame();
            // A key changes at most once a frame; a later change of it waits for the next frame,
            // so a press is down for one frame and up the next.
            var changed = new HashSet<string>();
            int applied = 0;
            foreach (var (key, down, dx, dy) in queue)
            {
                if (key == null) Mouse.current.delta.Add(dx, dy);
                else if (!changed.Add(key)) break;
                else Button(key).Set(down);
                applied++;
            }
            queue.RemoveRange(0, applied);
            foreach (var action in enabledActions.ToArray())
                if (action.enabled) action.Update();
        }

        internal static void Reset()
        {
            queue.Clear();
            foreach (var action in enabledActions.ToArray()) action.Disable();
            Keyboard.Reset();
            Mouse.Reset();
        }
    }

    /// <summary>
    /// Stand-in only, for the host and tests: feeds the keyboard and mouse. Keys by their path name:
    /// space, enter, escape, e, w, a, s, d, leftShift. Changes apply at the next frame's start.
    /// </summary>
    public static class InputSystemProbe
    {
        /// <summary>Down at the next frame, up the frame after.</summary>
        public static void Press(string key)
        {
            Hold(key);
            Release(key);
        }

        public static void Hold(string key) => InputSystem.Enqueue(Check(key), true);

        public static void Release(string key) => InputSystem.Enqueue(Check(key), false);

        /// <summary>Left mouse button pressed and released.</summary>
        public static void Click() => Press("leftButton");

        /// <summary>Mouse motion for one frame.</summary>
        public static void Look(float dx, float dy) => InputSystem.Enqueue(null, false, dx, dy);

        private static string Check(string key) =>
            InputSystem.Button(key) != null ? key : throw new ArgumentException($"Unknown key '{key}'", nameof(key));
    }
}
