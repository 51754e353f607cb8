// Stand-in for Unity's SceneManager and Scene (UnityEngine.SceneManagement), written for this project: scenes are builders registered with EngineLoop.
using System.Collections.Generic;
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
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly int handle;

        internal Scene(int handle) { this.handle = handle; }
        internal static void Name(int handle, string name) { names[handle] = name; }

        public string name { get { return handle == -1 ? "DontDestroyOnLoad" : names.TryGetValue(handle, out string n) ? n : ""; } }
        public int buildIndex { get { string n = name; return EngineLoop.scenes.FindIndex(s => s.Key == n); } }
        public bool isLoaded { get { return handle == -1 || handle == EngineLoop.sceneHandle; } }
        public bool IsValid() { return handle != 0; }
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject g in EngineLoop.SceneObjects())
                if (g.transform.parent == null && g.scene == this) l.Add(g);
            return l.ToArray();
        }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings { get { return EngineLoop.scenes.Count; } }
        public static Scene GetActiveScene()
        {
            Scene.Name(EngineLoop.sceneHandle, EngineLoop.sceneName);
            return new Scene(EngineLoop.sceneHandle);
        }

        // The load happens at the end of the current frame (EngineLoop.Step).
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex)); }
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.pendingScene = sceneName;
            EngineLoop.pendingMode = mode;
            EngineLoop.pendingOp = null;
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            LoadScene(sceneName, mode);
            EngineLoop.pendingOp = new AsyncOperation { progressValue = 0.9f };
            return EngineLoop.pendingOp;
        }

        static string NameOf(int index)
        {
            if (index < 0 || index >= EngineLoop.scenes.Count) throw new System.ArgumentException("Scene index " + index + " is not in the build.");
            return EngineLoop.scenes[index].Key;
        }

        internal static void RaiseLoaded(Scene s, LoadSceneMode mode) { sceneLoaded?.Invoke(s, mode); }
        internal static void ClearEvents() { sceneLoaded = null; }
    }
}
