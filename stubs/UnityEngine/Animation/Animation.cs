// Stand-in for Unity's Animator, Animation and their clip and state types (UnityEngine), written for
// this project: no skinned poses, only which state or clip plays and for how long, the controller's
// transitions, clip events and Transform position/scale curves. Time is read from Time.time; an
// active Animator follows its transitions each frame, after the scripts' Update; a state or clip
// lasts 1 s unless a clip of that name says otherwise (RuntimeAnimatorController.animationClips,
// Animation.AddClip).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
        internal readonly List<AnimationEvent> evts = new List<AnimationEvent>();
        internal readonly List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>> curves = new List<KeyValuePair<string, KeyValuePair<string, AnimationCurve>>>();
        public AnimationClip() { name = ""; }
        public void AddEvent(AnimationEvent evt) { evts.Add(evt); }
        // Only a Transform's m_LocalPosition.x/y/z and m_LocalScale.x/y/z are animated.
        public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
        {
            curves.Add(new KeyValuePair<string, KeyValuePair<string, AnimationCurve>>(relativePath, new KeyValuePair<string, AnimationCurve>(propertyName, curve)));
        }
    }

    public struct Keyframe
    {
        public float time, value;
        public Keyframe(float time, float value) { this.time = time; this.value = value; }
    }

    // Straight lines between the keys (no tangents), held before the first and after the last.
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0f;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time));
            return keys[keys.Length - 1].value;
        }
    }

    // A call the clip makes to its object's scripts when its time passes `time`.
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    // The controller asset's state machine: the state entered first, the clip each state plays (by
    // default the clip of the state's name) and the transitions between states.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
        public string defaultState;
        public Dictionary<string, string> stateClips = new Dictionary<string, string>();
        public List<AnimatorTransition> transitions = new List<AnimatorTransition>();

        internal AnimationClip Clip(string state)
        {
            string name;
            if (state == null || !stateClips.TryGetValue(state, out name)) name = state;
            foreach (AnimationClip c in animationClips) if (c != null && c.name == name) return c;
            return null;
        }
    }

    // From a state (null: any other state) to another, when the bool `condition` has `value` (no
    // condition: always), and if hasExitTime only once the state's clip has played to its end.
    public class AnimatorTransition
    {
        public string from, to, condition;
        public bool value = true, hasExitTime;
        // Set: `condition` names an int parameter that must equal it.
        public int? intValue;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public int fullPathHash { get { return Animator.StringToHash("Base Layer." + state); } }
        public bool IsName(string name) { return state != null && (name == state || name == "Base Layer." + state); }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public Avatar avatar;
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        [System.NonSerialized] string state;
        [System.NonSerialized] float stateTime, last;
        [System.NonSerialized] bool running;
        [System.NonSerialized] RuntimeAnimatorController seen;

        // Brings stateTime up to now (time counts only while active and enabled), then follows the
        // controller's transitions; a new controller starts at its default state.
        internal void Sample()
        {
            float now = Time.time;
            if (running) stateTime += now - last;
            last = now;
            running = isActiveAndEnabled;
            RuntimeAnimatorController c = runtimeAnimatorController;
            if (c != seen)
            {
                seen = c;
                if (c != null && c.defaultState != null) { state = c.defaultState; stateTime = 0f; }
            }
            for (int n = 0; c != null && n < 16; n++)
            {
                AnimatorTransition t = c.transitions.Find(x => (x.from == null ? x.to != state : x.from == state)
                    && (x.condition == null || (x.intValue.HasValue ? GetInteger(x.condition) == x.intValue : GetBool(x.condition) == x.value)) && (!x.hasExitTime || stateTime >= StateLength()));
                if (t == null) return;
                stateTime = t.hasExitTime ? stateTime - StateLength() : 0f;
                state = t.to;
            }
        }
        internal override void ActiveChanged()
        {
            Sample();
            if (running) AnimationEventRunner.Watch(this);
        }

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
            return new AnimatorStateInfo { state = state, length = len, normalizedTime = stateTime / len };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Sample();
            AnimationClip c = runtimeAnimatorController != null ? runtimeAnimatorController.Clip(state) : null;
            return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = c } };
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
        public void SetBool(string name, bool value) { Sample(); bools[name] = value; }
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

        internal void Advance(float dt)
        {
            if (!playing) return;
            float from = t;
            t += dt * speed;
            owner.Pose(clip, Mathf.Min(t, length));
            foreach (AnimationEvent e in clip.evts.ToArray())
                if (e.time > from && e.time <= t && playing) owner.Fire(e.functionName);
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

        public bool playAutomatically = true;

        internal void Sample()
        {
            float now = Time.time;
            float dt = now - last;
            last = now;
            if (running) foreach (AnimationState s in states.ToArray()) s.Advance(dt);
            running = isActiveAndEnabled;
        }
        // Like Unity, an enabled Animation with a default clip plays it when it comes to life.
        internal override void ActiveChanged()
        {
            bool was = running;
            Sample();
            if (running && !was && playAutomatically && defaultClip != null) Play(defaultClip.name);
        }

        internal void Pose(AnimationClip c, float time)
        {
            foreach (var curve in c.curves)
            {
                Transform tr = curve.Key == "" ? transform : transform.Find(curve.Key);
                string[] p = curve.Value.Key.Split('.');
                if (tr == null || p.Length != 2) continue;
                bool scale = p[0] == "m_LocalScale";
                Vector3 v = scale ? tr.localScale : tr.localPosition;
                float f = curve.Value.Value.Evaluate(time);
                if (p[1] == "x") v.x = f; else if (p[1] == "y") v.y = f; else v.z = f;
                if (scale) tr.localScale = v; else tr.localPosition = v;
            }
        }

        // Clip events reach the scripts of this object; the runner samples clips that have events
        // or curves.
        internal void Fire(string method)
        {
            foreach (Component c in gameObject.GetComponents<Component>())
                if (c is MonoBehaviour b && b.isActiveAndEnabled && b.Find(method) != null) b.Call(method);
        }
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

        public bool Play() { return Play(clip.name); }
        // Stops the others; a clip already playing is not rewound.
        public bool Play(string animation)
        {
            Sample();
            AnimationState target = State(animation);
            foreach (AnimationState s in states) if (s != target) { s.playing = false; s.t = 0f; }
            target.playing = true;
            Pose(target.clip, target.t);
            if (target.clip.evts.Count > 0 || target.clip.curves.Count > 0) AnimationEventRunner.Watch(this);
            return true;
        }
        public void Stop()
        {
            Sample();
            foreach (AnimationState s in states) { s.playing = false; s.t = 0f; }
        }
    }

    // The hidden object's behaviour: samples each frame the animations whose clips have events or
    // curves, and the active animators.
    public class AnimationEventRunner : MonoBehaviour
    {
        static readonly List<Animation> watched = new List<Animation>();
        static readonly List<Animator> animators = new List<Animator>();
        static AnimationEventRunner runner;

        static void Run()
        {
            if (runner != null) return;
            watched.Clear();
            animators.Clear();
            GameObject host = new GameObject("~AnimationEvents");
            DontDestroyOnLoad(host);
            runner = host.AddComponent<AnimationEventRunner>();
        }

        internal static void Watch(Animation a)
        {
            Run();
            if (!watched.Contains(a)) watched.Add(a);
        }

        internal static void Watch(Animator a)
        {
            Run();
            if (!animators.Contains(a)) animators.Add(a);
        }

        void Update()
        {
            foreach (Animation a in watched.ToArray())
            {
                if (a == null || !a.isPlaying) watched.Remove(a);
            }
        }

        void LateUpdate()
        {
            foreach (Animator a in animators.ToArray())
            {
                if (a == null || !a.isActiveAndEnabled) animators.Remove(a);
                else a.Sample();
            }
        }
    }
}
