// Stand-in for Unity's Animator, Animation and their clip and state types (UnityEngine), written for
// this project: no poses, only which state or clip plays and for how long. Time is read from
// Time.time when asked; a state or clip lasts 1 s unless a clip of that name says otherwise
// (RuntimeAnimatorController.animationClips, Animation.AddClip).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public float frameRate = 30f;
        public WrapMode wrapMode;
        public AnimationClip() { name = ""; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];

        internal AnimationClip Clip(string state)
        {
            foreach (AnimationClip c in animationClips) if (c != null && c.name == state) return c;
            return null;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public int shortNameHash { get { return Animator.StringToHash(state ?? ""); } }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + state); } }
        public bool IsName(string name) { return state != null && (name == state || name == "Base Layer." + state); }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        public bool applyRootMotion;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [System.NonSerialized] string state;
        [System.NonSerialized] float stateTime, last;
        [System.NonSerialized] bool running;
        float rate = 1f;

        // Brings stateTime up to now; time counts only while active and enabled.
        void Sample()
        {
            float now = Time.time;
            if (running) stateTime += (now - last) * rate;
            last = now;
            running = isActiveAndEnabled;
        }
        internal override void ActiveChanged() { Sample(); }

        public float speed { get { return rate; } set { Sample(); rate = value; } }

        float StateLength()
        {
            AnimationClip c = runtimeAnimatorController != null ? runtimeAnimatorController.Clip(state) : null;
            return c != null && c.length > 0 ? c.length : 1f;
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        // Without a time, a state already playing goes on; else it starts at normalizedTime.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Sample();
            if (float.IsNegativeInfinity(normalizedTime) && stateName == state) return;
            state = stateName;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * StateLength();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sample();
            float len = StateLength();
            return new AnimatorStateInfo { state = state, length = len, normalizedTime = stateTime / len, speed = rate };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip c = runtimeAnimatorController != null ? runtimeAnimatorController.Clip(state) : null;
            return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = c, weight = 1f } };
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char ch in name) h = (h ^ ch) * 16777619;
                return h;
            }
        }

        public void SetTrigger(string name) { bools[name] = true; }
        public void ResetTrigger(string name) { bools[name] = false; }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
    }

    public class AnimationState
    {
        internal bool playing;
        internal float t;
        internal Animation owner;
        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public float speed = 1f;
        public WrapMode wrapMode;
        public float length { get { return clip.length; } }
        public bool enabled { get { owner.Sample(); return playing; } }
        public float time { get { owner.Sample(); return t; } set { owner.Sample(); t = value; } }
        public float normalizedTime { get { return time / length; } set { time = value * length; } }

        internal void Advance(float dt)
        {
            if (!playing) return;
            t += dt * speed;
            WrapMode m = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode;
            if (m != WrapMode.Loop && m != WrapMode.PingPong && m != WrapMode.ClampForever && t >= length)
            {
                playing = false;
                t = 0f;
            }
        }
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();
        AnimationClip defaultClip;
        [System.NonSerialized] float last;
        [System.NonSerialized] bool running;

        internal void Sample()
        {
            float now = Time.time;
            if (running) foreach (AnimationState s in states) s.Advance(now - last);
            last = now;
            running = isActiveAndEnabled;
        }
        internal override void ActiveChanged() { Sample(); }
        internal override void CopiedFrom(Component original, Dictionary<Object, Object> map)
        {
            foreach (AnimationState s in ((Animation)original).states) AddClip(s.clip, s.name);
        }

        // The prefab's clips are not here: a name not added yet gets a blank 1 s clip.
        AnimationState State(string name)
        {
            foreach (AnimationState s in states) if (s.name == name) return s;
            AnimationClip c = new AnimationClip();
            c.name = name;
            AddClip(c, name);
            return states[states.Count - 1];
        }

        public AnimationClip clip
        {
            get { if (defaultClip == null) defaultClip = State("").clip; return defaultClip; }
            set { defaultClip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); }
        }
        AnimationState GetState(string name) { return states.Find(s => s.name == name); }

        public AnimationState this[string name] { get { return State(name); } }
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { clip = clip, name = newName, owner = this });
        }
        public AnimationClip GetClip(string name) { return State(name).clip; }
        public int GetClipCount() { return states.Count; }

        public bool isPlaying { get { Sample(); return states.Exists(s => s.playing); } }
        public bool IsPlaying(string name) { Sample(); AnimationState s = GetState(name); return s != null && s.playing; }

        public bool Play() { return Play(clip.name); }
        // Stops the others; a clip already playing is not rewound.
        public bool Play(string animation)
        {
            Sample();
            AnimationState target = State(animation);
            foreach (AnimationState s in states) if (s != target) { s.playing = false; s.t = 0f; }
            target.playing = true;
            return true;
        }
        public void Stop()
        {
            Sample();
            foreach (AnimationState s in states) { s.playing = false; s.t = 0f; }
        }
        public void Stop(string name)
        {
            Sample();
            AnimationState s = GetState(name);
            if (s != null) { s.playing = false; s.t = 0f; }
        }
    }
}
