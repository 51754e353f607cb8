// Stand-in for StrangeIoC's signals (strange.extensions.signal), written for this project from its callers.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.api
{
    // What the command binder needs of any signal: its argument types, and the arguments of each dispatch.
    public interface IBaseSignal
    {
        Type[] GetTypes();
        void AddRawListener(Action<object[]> callback);
        void RemoveRawListener(Action<object[]> callback);
    }
}

namespace strange.extensions.signal.impl
{
    public abstract class BaseSignal : IBaseSignal
    {
        private class Listener
        {
            public Delegate callback;
            public bool once;
            public bool raw;
        }

        private readonly List<Listener> listeners = new List<Listener>();

        public abstract Type[] GetTypes();

        protected abstract void Call(Delegate callback, object[] args);

        // A callback already listening is not added twice.
        protected void Add(Delegate callback, bool once, bool raw = false)
        {
            if (callback != null && listeners.FindIndex(l => l.callback.Equals(callback)) < 0)
                listeners.Add(new Listener { callback = callback, once = once, raw = raw });
        }

        protected void Remove(Delegate callback)
        {
            listeners.RemoveAll(l => l.callback.Equals(callback));
        }

        public void RemoveAllListeners()
        {
            listeners.RemoveAll(l => !l.raw);
        }

        // Calls listeners in the order they were added; one removed by an earlier listener is skipped.
        protected void Fire(object[] args)
        {
            // StrangeIoC's Signal calls its regular listeners first, then its once-listeners, then
            // its raw ones; this stub calls all of them in the order they were added, so a mix of
            // kinds can run in a different order than in the library.
            foreach (Listener l in listeners.ToArray())
            {
                if (!listeners.Contains(l))
                    continue;
                if (l.once)
                    listeners.Remove(l);
                if (l.raw)
                    ((Action<object[]>)l.callback)(args);
                else
                    Call(l.callback, args);
            }
        }

        public void AddRawListener(Action<object[]> callback)
        {
            Add(callback, false, true);
        }

        public void RemoveRawListener(Action<object[]> callback)
        {
            Remove(callback);
        }
    }

    // The listener calls every signal has, for its own callback type.
    public abstract class BaseSignal<TCallback> : BaseSignal where TCallback : Delegate
    {
        public void AddListener(TCallback callback)
        {
            Add(callback, false);
        }

        public void AddOnce(TCallback callback)
        {
            Add(callback, true);
        }

        public void RemoveListener(TCallback callback)
        {
            Remove(callback);
        }
    }

    public class Signal : BaseSignal<Action>
    {
        public void Dispatch()
        {
            Fire(new object[0]);
        }

        public override Type[] GetTypes()
        {
            return new Type[0];
        }

        protected override void Call(Delegate callback, object[] a)
        {
            ((Action)callback)();
        }
    }

    public class Signal<T1> : BaseSignal<Action<T1>>
    {
        public void Dispatch(T1 a1)
        {
            Fire(new object[] { a1 });
        }

        public override Type[] GetTypes()
        {
            return new[] { typeof(T1) };
        }

        protected override void Call(Delegate callback, object[] a)
        {
            ((Action<T1>)callback)((T1)a[0]);
        }
    }

    public class Signal<T1, T2> : BaseSignal<Action<T1, T2>>
    {
        public void Dispatch(T1 a1, T2 a2)
        {
            Fire(new object[] { a1, a2 });
        }

        public override Type[] GetTypes()
        {
            return new[] { typeof(T1), typeof(T2) };
        }

        protected override void Call(Delegate callback, object[] a)
        {
            ((Action<T1, T2>)callback)((T1)a[0], (T2)a[1]);
        }
    }

    public class Signal<T1, T2, T3> : BaseSignal<Action<T1, T2, T3>>
    {
        public void Dispatch(T1 a1, T2 a2, T3 a3)
        {
            Fire(new object[] { a1, a2, a3 });
        }

        public override Type[] GetTypes()
        {
            return new[] { typeof(T1), typeof(T2), typeof(T3) };
        }

        protected override void Call(Delegate callback, object[] a)
        {
            ((Action<T1, T2, T3>)callback)((T1)a[0], (T2)a[1], (T3)a[2]);
        }
    }

    public class Signal<T1, T2, T3, T4> : BaseSignal<Action<T1, T2, T3, T4>>
    {
        public void Dispatch(T1 a1, T2 a2, T3 a3, T4 a4)
        {
            Fire(new object[] { a1, a2, a3, a4 });
        }

        public override Type[] GetTypes()
        {
            return new[] { typeof(T1), typeof(T2), typeof(T3), typeof(T4) };
        }

        protected override void Call(Delegate callback, object[] a)
        {
            ((Action<T1, T2, T3, T4>)callback)((T1)a[0], (T2)a[1], (T3)a[2], (T4)a[3]);
        }
    }
}
