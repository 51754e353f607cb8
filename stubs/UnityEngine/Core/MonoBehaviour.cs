// Stand-in for Unity's MonoBehaviour, coroutines and yield instructions (UnityEngine), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        internal bool awoken, running, started, startQueued;
        internal readonly List<Coroutine> routines = new List<Coroutine>();
        internal readonly List<Invocation> invokes = new List<Invocation>();

        // The most derived method of that name, parameterless if there is one, else with one parameter.
        internal MethodInfo Find(string method)
        {
            Type type = GetType();
            Dictionary<string, MethodInfo> cache;
            lock (methodCache)
                if (!methodCache.TryGetValue(type, out cache)) methodCache[type] = cache = new Dictionary<string, MethodInfo>();
            if (cache.TryGetValue(method, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Any | BindingFlags.DeclaredOnly))
                    if (m.Name == method && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        if (found == null || m.GetParameters().Length == 0) found = m;
            cache[method] = found;
            return found;
        }

        internal object Call(string method, object arg = null)
        {
            MethodInfo m = Find(method);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) arg = Activator.CreateInstance(ps[0].ParameterType);
            try
            {
                return m.Invoke(this, ps.Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal override void ActiveChanged()
        {
            if (destroyed || go == null) return;
            bool act = go.activeInHierarchy;
            if (act && !awoken)
            {
                awoken = true;
                Call("Awake");
                if (destroyed) return;
                act = go.activeInHierarchy;
            }
            bool run = act && enabled;
            if (run == running) return;
            running = run;
            if (run)
            {
                Call("OnEnable");
                if (!started && !startQueued) { startQueued = true; EngineLoop.starts.Add(this); }
            }
            else
            {
                if (!go.activeInHierarchy) StopAllCoroutines();
                Call("OnDisable");
            }
        }

        internal void RunStart()
        {
            startQueued = false;
            if (started || destroyed || !running) return;
            started = true;
            if (Call("Start") is IEnumerator e) StartCoroutine(e);
        }

        internal override void OnRemoving()
        {
            if (running) { running = false; Call("OnDisable"); }
            StopAllCoroutines();
            invokes.Clear();
            if (awoken) Call("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            routines.Add(c);
            EngineLoop.coroutines.Add(c);
            c.Advance();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            if (!(Call(methodName, value) is IEnumerator e)) return null;
            Coroutine c = StartCoroutine(e);
            if (c != null) c.method = methodName;
            return c;
        }

        public void StopCoroutine(IEnumerator routine) { routines.FindAll(c => c.routine == routine).ForEach(c => c.Stop()); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(string methodName) { routines.FindAll(c => c.method == methodName).ForEach(c => c.Stop()); }
        public void StopAllCoroutines() { foreach (Coroutine c in routines.ToArray()) c.Stop(); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new Invocation { method = methodName, at = Time.time + Math.Max(0, time), rate = repeatRate, frame = Time.frameCount });
            if (!EngineLoop.invokers.Contains(this)) EngineLoop.invokers.Add(this);
        }
        public void CancelInvoke() { invokes.Clear(); }

        // Runs the invokes that are due; false once none is left.
        internal bool RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (destroyed) return false;
                if (Time.time < i.at || i.frame == Time.frameCount || !invokes.Contains(i)) continue;
                if (i.rate > 0) i.at += i.rate;
                else invokes.Remove(i);
                if (Find(i.method) == null) Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + i.method + " couldn't be called.");
                else Call(i.method);
            }
            return invokes.Count > 0 && !destroyed;
        }

        internal class Invocation
        {
            public string method;
            public float at, rate;
            public int frame;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    /// <summary>
    /// AsyncOperation has no members in this stub (no isDone, progress or allowSceneActivation),
    /// and a coroutine that yields one falls to the plain one-frame wait in Coroutine.Advance,
    /// while Unity resumes the coroutine only once the operation has finished.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        enum Wait { Frame, Time, EndOfFrame, Routine }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string method;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        int frame;
        float until;
        object on;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.routines.Remove(this);
        }

        // Whether the coroutine may go on in this phase of the current frame.
        internal bool Ready(bool endOfFrame)
        {
            if (done) return false;
            switch (wait)
            {
                case Wait.EndOfFrame: return endOfFrame;
                case Wait.Frame: return !endOfFrame && Time.frameCount > frame;
                case Wait.Time: return !endOfFrame && Time.frameCount > frame && Time.time >= until;
                default: return ((Coroutine)on).done;
            }
        }

        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                frame = Time.frameCount;
                on = y;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds ws) { wait = Wait.Time; until = Time.time + ws.seconds; }
                else if (y is WaitForEndOfFrame) wait = Wait.EndOfFrame;
                else if (y is Coroutine) wait = Wait.Routine;
                else wait = Wait.Frame;
                return;
            }
        }
    }
}
