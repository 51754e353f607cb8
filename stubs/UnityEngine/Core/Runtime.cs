// Stand-in for Unity's Debug, Application, Resources, TextAsset, Random, Input, Screen, SystemInfo and attributes (UnityEngine), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Debug
    {
        static string Text(object m) { return m == null ? "Null" : m.ToString(); }
        public static void Log(object message) { Console.WriteLine(Text(message)); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }
        public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }
        public static void LogException(Exception e)
        {
            // Unlike Unity, which only writes the exception to the log, each exception is also
            // kept in EngineLoop.Exceptions, where the host and tests can inspect it.
            EngineLoop.Exceptions.Add(e);
            Console.WriteLine("Exception: " + e);
        }
        // Nothing is drawn: there is no scene view.
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        /// <summary>
        /// Unity reports the platform the player actually runs on; here the value is LinuxPlayer
        /// until code in this assembly sets it, and Reset puts it back to LinuxPlayer.
        /// </summary>
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>
        /// Always English here, whatever the machine's language, while Unity reports the device's
        /// language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }
        public static string dataPath { get { return Path.Combine(EngineLoop.dataFolder, "data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        // Recorded for the host and tests (EngineLoop.OpenedUrls); nothing is opened.
        public static void OpenURL(string url) { EngineLoop.OpenedUrls.Add(url); }
        public static void Quit() { EngineLoop.Quit(); }

        internal static void Reset() { platform = RuntimePlatform.LinuxPlayer; }
        // Like the device's, these folders exist once asked for.
        static string Folder(string name) { return Directory.CreateDirectory(Path.Combine(EngineLoop.dataFolder, name)).FullName; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> blanks = new Dictionary<string, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // What was registered under the path (none if null was), else a file under the resources folder, else a blank
        // of the asked type.
        public static Object Load(string path, Type type)
        {
            if (EngineLoop.assets.TryGetValue(path, out Object a) && (object)a == null) return null;
            if (a)
            {
                if (type.IsInstanceOfType(a)) return a;
                if (a is GameObject g && typeof(Component).IsAssignableFrom(type)) return g.GetComponent(type);
            }
            string key = type.FullName + ":" + path;
            if (blanks.TryGetValue(key, out Object b) && b) return b;
            // Unity returns null for a path it cannot find, but here a blank object of the asked
            // type is made instead, where Blank can build one, and it is cached under the type
            // name and path. Later loads of the same type and path therefore return that same
            // object while it lives.
            b = FromFile(path, type) ?? Blank(path, type);
            if (b != null) blanks[key] = b;
            return b;
        }

        static Object FromFile(string path, Type type)
        {
            if (EngineLoop.resourcesFolder == null || !type.IsAssignableFrom(typeof(TextAsset))) return null;
            string full = Path.Combine(EngineLoop.resourcesFolder, path);
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
                if (!f.EndsWith(".meta")) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
            return null;
        }

        static Object Blank(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Object)) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = new GameObject(name, true);
                return type == typeof(GameObject) ? g : (Object)g.AddComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        // Assets stay until nothing holds them; the stand-in keeps no memory of its own to free.
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Reset() { blanks.Clear(); }
    }

    public static class Random
    {
        /// <summary>
        /// Unity seeds its generator differently on each run, but this one always starts from seed
        /// 0, so every run, and every run after Reset, gives the same sequence.
        /// </summary>
        static System.Random rng = new System.Random(0);
        internal static void Reset() { rng = new System.Random(0); }
        public static float value { get { return (float)rng.NextDouble(); } }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// Unity's float Range can return max itself, but NextDouble never reaches 1, so here the
        /// result always stays below max when max is above min.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static Vector2 insideUnitCircle
        {
            get { float a = Range(0f, Mathf.PI * 2f), r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); }
        }
    }

    public enum KeyCode { None = 0, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    // No keyboard here; touches are the fingers of a gesture given to FingerGestures.Give, set with
    // EngineLoop.SetTouches.
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        public static bool multiTouchEnabled { get; set; } = true;
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Length) throw new ArgumentException("Index out of bounds.");
            return touches[index];
        }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyDown(string name) { return false; }
        internal static void Reset() { touches = new Touch[0]; multiTouchEnabled = true; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = 3 }

    public static class Screen
    {
        /// <summary>
        /// Unity reports the real display, but width, height and dpi are fixed here: 1136 by 640
        /// pixels at 326 dpi.
        /// </summary>
        public static int width { get { return 1136; } }
        public static int height { get { return 640; } }
        public static float dpi { get { return 326f; } }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in device"; } }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
