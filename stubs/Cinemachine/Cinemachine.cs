// Stand-in for Unity (not the engine): the Cinemachine camera rig, a plain orbit that follows and looks at its target.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Unity.Cinemachine
{
    public struct InputAxis
    {
        public float Value;
    }

    public class CinemachineCamera : MonoBehaviour
    {
        public Transform Follow;
        public Transform LookAt;
        public bool PreviousStateIsValid;
    }

    public class CinemachineOrbitalFollow : MonoBehaviour
    {
        public Vector3 TargetOffset;
        public float Radius = 10f;
        // Degrees around world Y (-180 puts the camera on the target's +Z side) and above the horizon.
        public InputAxis HorizontalAxis;
        public InputAxis VerticalAxis;
    }

    public class CinemachineHardLookAt : MonoBehaviour
    {
        public Vector3 LookAtOffset;
    }

    // On the main camera: each LateUpdate puts it where the live CinemachineCamera says.
    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            // The most recently made enabled camera is live.
            CinemachineCamera live = null;
            foreach (var cine in Engine.FindAll<CinemachineCamera>())
                if (cine.enabled) live = cine;
            if (live == null || live.Follow == null) return;

            var position = live.Follow.position;
            var orbital = live.GetComponent<CinemachineOrbitalFollow>();
            if (orbital != null)
                position += orbital.TargetOffset + Quaternion.Euler(orbital.VerticalAxis.Value, orbital.HorizontalAxis.Value, 0f) * new Vector3(0f, 0f, -orbital.Radius);
            transform.position = position;

            var hardLookAt = live.GetComponent<CinemachineHardLookAt>();
            if (hardLookAt != null && live.LookAt != null)
            {
                var direction = live.LookAt.position + hardLookAt.LookAtOffset - position;
                if (direction.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(direction);
            }
            live.PreviousStateIsValid = true;
        }
    }

    // Turns the orbit from input: "Look Orbit X" drives the horizontal axis, "Look Orbit Y" the vertical one.
    public class CinemachineInputAxisController : MonoBehaviour
    {
        public class Reader
        {
            public InputActionReference InputAction;
            public float Gain = 1f;
            public bool CancelDeltaTime;
        }

        public class Controller
        {
            public string Name;
            public Reader Input;
        }

        public bool AutoEnableInputs = true;
        public List<Controller> Controllers = new List<Controller>();

        public void SynchronizeControllers()
        {
            foreach (var name in new[] { "Look Orbit X", "Look Orbit Y" })
                if (!Controllers.Exists(controller => controller.Name == name))
                    Controllers.Add(new Controller { Name = name, Input = new Reader() });
        }

        void Update()
        {
            var orbital = GetComponent<CinemachineOrbitalFollow>();
            // Paused time holds the camera.
            if (orbital == null || Time.deltaTime <= 0f) return;
            foreach (var controller in Controllers)
            {
                var action = controller.Input?.InputAction?.action;
                if (action == null) continue;
                // An action that no PlayerInput enabled is enabled here, and read from the next frame.
                if (AutoEnableInputs && !action.enabled) action.Enable();
                var look = action.ReadValue<Vector2>();
                float scale = controller.Input.Gain * (controller.Input.CancelDeltaTime ? 1f : Time.deltaTime);
                if (controller.Name == "Look Orbit X")
                    orbital.HorizontalAxis.Value += look.x * scale;
                else if (controller.Name == "Look Orbit Y")
                    orbital.VerticalAxis.Value = Mathf.Clamp(orbital.VerticalAxis.Value + look.y * scale, -10f, 70f);
            }
        }
    }
}
