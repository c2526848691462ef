// Stand-in for Unity (not the engine): Camera and the render enums, data only (nothing is drawn).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox, SolidColor }

    public enum RenderMode { ScreenSpaceOverlay, WorldSpace }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags;
        public Color backgroundColor;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var camera in Engine.FindAll<Camera>())
                    if (camera.enabled && camera.tag == "MainCamera") return camera;
                return null;
            }
        }
    }
}
