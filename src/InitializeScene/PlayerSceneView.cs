/*
 * Builds a player camera and HUD entirely in code. Configure makes sure a main camera with a
 * CinemachineBrain exists and hands that camera to the player controller. It then creates an
 * orbiting CinemachineCamera on the player's CameraTarget, or on its root, and wires the player's
 * Look action into the orbit axes. Finally it builds a screen overlay whose health and stamina
 * bars are bound to the player. Each call creates a new rig and a new HUD.
 */
using DefaultNamespace.Player;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace InitializeScene
{
    public static class PlayerSceneView
    {
        public static void Configure(GameObject player, float cameraRadius,float horizontalAngle = -180f)
        {
            if (player == null) return;
            // A CinemachineCamera only drives a Unity camera that has a CinemachineBrain, so the
            // camera is either created with one or has one added.
            var camera = Camera.main;
            if (camera == null)
            {
                camera = new GameObject("Main Camera",
                    typeof(Camera), typeof(AudioListener), typeof(CinemachineBrain)).GetComponent<Camera>();
                // The tag lets later Camera.main lookups find this camera.
                camera.tag = "MainCamera";
            }
             else if (camera.GetComponent<CinemachineBrain>() == null)
             {
                 camera.gameObject.AddComponent<CinemachineBrain>();
             }
            player.GetComponent<PlayerController>()?.SetCameraTransform(camera.transform);

            var rig = new GameObject("Player Cinemachine Camera");
            var cine = rig.AddComponent<CinemachineCamera>();
            var orbital = rig.AddComponent<CinemachineOrbitalFollow>();
            var lookAt = rig.AddComponent<CinemachineHardLookAt>();

            var target = player.transform.Find("CameraTarget");
            if (target == null) target = player.transform;

            // Without a CameraTarget child the camera aims 3 units above the root; otherwise it
            // aims at the child itself.
            var offset = target == player.transform ? Vector3.up * 3f : Vector3.zero;
            cine.Follow = target;
            cine.LookAt = target;
            orbital.TargetOffset = offset;
            orbital.Radius = cameraRadius;
            orbital.HorizontalAxis.Value = horizontalAngle;
            orbital.VerticalAxis.Value = 10f;
            lookAt.LookAtOffset = offset;

            // Reuse the player's existing Input Actions instead of creating a second map.
            var axes = rig.AddComponent<CinemachineInputAxisController>();
            // This fills axes.Controllers with one entry per input axis on the rig, so the loop
            // below has entries to bind.
            axes.SynchronizeControllers();
            // If the player has no PlayerInput or no Player/Look action, the controllers keep
            // their default inputs.
            var look = player.GetComponent<PlayerInput>()?.actions?.FindAction("Player/Look");
            if (look != null)
            {
                var reference = InputActionReference.Create(look);
                axes.AutoEnableInputs = true;
                foreach (var controller in axes.Controllers)
                                {
                                    // Only the two orbit axes are bound to Look, with gain 0.4.
                                    // CancelDeltaTime stops the input being multiplied by frame
                                    // time, which suits per-frame deltas such as mouse movement.
                                    if (controller.Name is "Look Orbit X" or "Look Orbit Y")
                                    {
                                        controller.Input ??= new CinemachineInputAxisController.Reader();
                                        controller.Input.InputAction = reference;
                                        controller.Input.Gain = 0.4f;
                                        controller.Input.CancelDeltaTime = true;
                                    }
                                }
            }
            // The new rig starts at its computed pose instead of blending from a stale one.
            cine.PreviousStateIsValid = false;
            CreateHud(player);
        }

        static void CreateHud(GameObject player)
        {
            var canvas = new GameObject("Player HUD", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            var root = canvas.GetComponent<Canvas>();
            root.renderMode = RenderMode.ScreenSpaceOverlay;
            // The overlay canvas draws above canvases with a lower sort order. It scales against
            // 1920×1080, so the pixel sizes below stay proportional at other resolutions.
            root.sortingOrder = 10;
            var scaler = canvas.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);

            var hud = canvas.AddComponent<PlayerHud>();
            // The bars stack from the top, with health 50 px down and stamina 92 px down. Since
            // each is 26 px tall, that leaves a 16 px gap.
            var health = MakeBar(canvas.transform, "Health", 50f, new Color(0.75f, 0.14f, 0.13f));
            var stamina = MakeBar(canvas.transform, "Stamina", 92f, new Color(0.12f, 0.67f, 0.50f));
            hud.Initialize(
                player.GetComponent<PlayerHealth>(),
                player.GetComponent<PlayerStats>(),
                health,
                stamina);
        }

        /// <summary>
        /// Builds a dark 360×26 frame anchored to the top-left corner, 48 px in and top px down,
        /// with a coloured child inset 3 px on each side, making it 354×20. It returns the fill
        /// image rather than the frame, and neither image blocks pointer raycasts.
        /// </summary>
        static Image MakeBar(Transform parent, string name, float top, Color fillColor)
        {
            var frame = new GameObject(name, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            frame.transform.SetParent(parent, false);
            var rect = (RectTransform)frame.transform;
            rect.anchorMin = rect.anchorMax = new Vector2(0f, 1f);
            rect.pivot = new Vector2(0f, 1f);
            rect.anchoredPosition = new Vector2(48f, -top);
            rect.sizeDelta = new Vector2(360f, 26f);
            frame.color = new Color(.04f, .09f, .12f, .90f);
            frame.raycastTarget = false;

            var fill = new GameObject("Fill", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            fill.transform.SetParent(frame.transform, false);
            var fillRect = (RectTransform)fill.transform;
            fillRect.anchorMin = Vector2.zero;
            fillRect.anchorMax = Vector2.one;
            fillRect.offsetMin = new Vector2(3f, 3f);
            fillRect.offsetMax = new Vector2(-3f, -3f);
            fill.color = fillColor;
            fill.raycastTarget = false;
            return fill;
        }
    }
}
