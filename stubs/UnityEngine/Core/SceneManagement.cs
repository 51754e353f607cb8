// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement), written for this project: scenes are builders registered with EngineLoop.
using UnityEngine.Events;

namespace UnityEngine.Events
{
    // Declared here for SceneManager.sceneLoaded, its one user.
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly int handle;
        readonly string sceneName;

        internal Scene(int handle, string name) { this.handle = handle; sceneName = name; }

        public string name { get { return sceneName ?? ""; } }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return new Scene(EngineLoop.sceneHandle, EngineLoop.sceneName); }

        // The load happens at the end of the current frame (EngineLoop.Step).
        public static void LoadScene(string sceneName) { EngineLoop.pendingScene = sceneName; }

        internal static void RaiseLoaded(Scene s) { sceneLoaded?.Invoke(s, LoadSceneMode.Single); }
        internal static void ClearEvents() { sceneLoaded = null; }
    }
}
