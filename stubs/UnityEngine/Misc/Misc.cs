// Stand-in for Unity's ParticleSystem, ScriptableObject, AssetBundle, WWW, Handheld and the Android
// Java bridge (UnityEngine), written for this project: no particles are drawn and nothing is
// downloaded; WWW reads file:// paths, Java calls are recorded and answer default values.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Plays for duration seconds (for ever when looping); its last particles live startLifetime more.
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        public bool loop = true;
        public float duration = 5f;
        public float startLifetime = 5f;
        [NonSerialized] bool playing, emitted, wasActive;
        [NonSerialized] float start, stopAt;

        internal override void ActiveChanged()
        {
            bool on = gameObject.activeInHierarchy;
            if (on == wasActive) return;
            wasActive = on;
            if (!on) { playing = emitted = false; }
            else if (playOnAwake) Play(false);
        }

        public bool isPlaying { get { return playing && (loop || Time.time - start < duration); } }

        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            if (withChildren)
                foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
                    if (p != this && p.IsAlive(false)) return true;
            if (isPlaying) return true;
            float end = playing ? start + duration : stopAt;
            return emitted && Time.time < end + startLifetime;
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
            if (isPlaying) return;
            playing = emitted = true;
            start = Time.time;
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
            if (!playing) return;
            stopAt = isPlaying ? Time.time : start + duration;
            playing = false;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.name = "";
            return o;
        }
    }

    // A bundle's files are not readable here: a loaded bundle holds no assets.
    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects) { DestroyImmediate(this); }
    }

    // Done at once: file:// paths are read from disk; any other URL fails as an unreachable host.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        byte[] data;
        public string url { get; private set; }
        public string error { get; private set; }
        public override bool keepWaiting { get { return false; } }

        public WWW(string url)
        {
            this.url = url;
            if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "Cannot connect to destination host"; return; }
            string path = Uri.UnescapeDataString(url.Substring(7));
            if (File.Exists(path)) data = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public byte[] bytes { get { return data ?? new byte[0]; } }
        // Like Unity, data that is not an image gives an 8x8 placeholder.
        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }
        public AssetBundle assetBundle { get { return data != null ? new AssetBundle { name = Path.GetFileName(url) } : null; } }
        public void Dispose() { data = null; }
    }

    public enum AndroidActivityIndicatorStyle { Small = 2 }

    // No screen: the indicator is never drawn.
    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    // No Java here: each call is recorded (AndroidJavaObject.calls) and answers default(T).
    public class AndroidJavaObject
    {
        public static readonly List<string> calls = new List<string>();
        readonly string className;

        protected AndroidJavaObject(string className, bool isClass) { this.className = className; }
        public AndroidJavaObject(string className, params object[] args) : this(className, false) { Record("new", args); }

        T Record<T>(string member, object[] args)
        {
            calls.Add(className + "." + member + "(" + string.Join(", ", args ?? new object[0]) + ")");
            return default(T);
        }
        void Record(string member, object[] args) { Record<object>(member, args); }

        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Record<T>(methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Record<T>(methodName, args); }
        public T GetStatic<T>(string fieldName) { return Record<T>(fieldName, null); }
        public override string ToString() { return className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
