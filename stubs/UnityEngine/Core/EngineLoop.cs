// Stand-in for Unity's player loop (UnityEngine), written for this project: the driver the host and tests step, plus Time.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> invokers = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        internal static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        internal static int sceneHandle = 1;
        internal static string sceneName = "";
        internal static string pendingScene;
        internal static string dataFolder = Path.Combine(Path.GetTempPath(), "unity-standin");
        // The build's Resources folder, beside the program.
        internal static string resourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

        // Exceptions thrown by game code during the loop (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();
        // What Application.OpenURL was asked to open, and whether Application.Quit was called.
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && !g.transform.root.gameObject.dormant) yield return g;
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            doomed.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        // One frame: Start, Update, invokes, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene load.
        public static void Step(float deltaTime = 1f / 30f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;

            // No FixedUpdate is called in this stub, unlike Unity, which calls FixedUpdate on a
            // fixed timestep before Update, so code placed there never runs here.
            RunStarts();
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.running && b.started) b.Call("Update");
            foreach (MonoBehaviour b in invokers.ToArray()) if (!b.RunInvokes()) invokers.Remove(b);
            RunCoroutines(false);
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.running && b.started) b.Call("LateUpdate");
            RunCoroutines(true);

            foreach (KeyValuePair<Object, float> d in doomed.ToArray())
                if (d.Value <= Time.time)
                {
                    doomed.Remove(d);
                    Object.DestroyImmediate(d.Key);
                }
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
            if (pendingScene != null) LoadPendingScene();
        }

        static void RunStarts()
        {
            while (starts.Count > 0)
            {
                MonoBehaviour[] now = starts.ToArray();
                starts.Clear();
                foreach (MonoBehaviour b in now) b.RunStart();
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            // A routine started at a frame's end waits for the next frame's end.
            int count = coroutines.Count;
            for (int i = 0; i < (endOfFrame ? count : coroutines.Count); i++)
            {
                Coroutine c = coroutines[i];
                if (c.Ready(endOfFrame)) c.Advance();
            }
        }

        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float t = 0; t < seconds - deltaTime * 0.001f; t += deltaTime) Step(deltaTime);
        }

        // What the device does to the app: OnApplicationPause / OnApplicationFocus to every running script.
        public static void Pause(bool paused) { Send("OnApplicationPause", paused); }
        public static void Focus(bool focused) { Send("OnApplicationFocus", focused); }
        // OnApplicationQuit to every live script; also what Application.Quit does. The host then stops stepping.
        public static void Quit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.awoken && !b.destroyed) b.Call("OnApplicationQuit");
        }
        static void Send(string method, bool value)
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.running) b.Call(method, value);
        }

        // persistentDataPath = folder/persistent, temporaryCachePath = folder/cache, both created.
        public static void SetDataFolder(string folder)
        {
            dataFolder = Path.GetFullPath(folder);
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);
        }

        public static void SetPlatform(RuntimePlatform platform) { Application.platform = platform; }
        public static void SetTouches(params Touch[] touches) { Input.touches = touches ?? new Touch[0]; }

        // Where Resources.Load looks for files (TextAsset) that were not registered.
        public static void SetResourcesFolder(string folder) { resourcesFolder = folder; }

        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.Key == name);
            scenes.Add(new KeyValuePair<string, Action>(name, build));
        }

        // A GameObject registered here leaves the scene and acts as a prefab: its scripts do not run.
        public static void RegisterAsset(string path, Object asset)
        {
            if (asset is GameObject g) g.transform.root.MarkLive(false);
            assets[path] = asset;
        }

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if (g.transform.parent == null) Object.DestroyImmediate(g);
            objects.Clear();
            behaviours.Clear();
            starts.Clear();
            coroutines.Clear();
            invokers.Clear();
            assets.Clear();
            scenes.Clear();
            doomed.Clear();
            Exceptions.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            pendingScene = null;
            sceneName = "";
            sceneHandle++;
            SceneManager.ClearEvents();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Resources.Reset();
            Random.Reset();
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject g in SceneObjectsRoots()) Object.DestroyImmediate(g);
            foreach (KeyValuePair<Object, float> d in doomed.ToArray()) if (!d.Key) doomed.Remove(d);
            sceneHandle++;
            sceneName = name;
            Action build = scenes.Find(s => s.Key == name).Value;
            // A name with no builder still tears down the old scene and loads an empty one with
            // only a warning, unlike Unity, where loading a scene missing from the build logs an
            // error and the current scene stays.
            if (build == null) Debug.LogWarning("Scene '" + name + "' has no registered builder; it loads empty.");
            try
            {
                build?.Invoke();
                SceneManager.RaiseLoaded(SceneManager.GetActiveScene());
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        static List<GameObject> SceneObjectsRoots()
        {
            List<GameObject> l = new List<GameObject>();
            foreach (GameObject g in SceneObjects()) if (g.transform.parent == null && !g.keepOnLoad) l.Add(g);
            return l;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// In this stub realtimeSinceStartup grows only by each Step's deltaTime, unlike Unity,
        /// where it follows the wall clock even while the game is paused or a frame stalls.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
