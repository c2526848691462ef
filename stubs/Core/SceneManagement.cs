// Stand-in for Unity (not the engine): scenes by name, built by the host's registered builders.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    internal sealed class SceneData
    {
        public readonly string name;
        public bool loaded = true;
        public SceneData(string name) { this.name = name; }
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : Engine.Roots(data);
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object other) => other is Scene scene && scene.data == data;
        public override int GetHashCode() => data?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Replaces the active scene at the end of the frame; an unknown name is logged.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);

        /// <summary>Progress stops at 0.9 while allowSceneActivation is false.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoadAsync(sceneName);

        public static Scene GetActiveScene() => new Scene(Engine.activeScene);

        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        internal static void ClearHandlers() => sceneLoaded = null;
    }
}
