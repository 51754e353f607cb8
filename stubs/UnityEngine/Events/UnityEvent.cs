// Stand-in for Unity's UnityEvent and UnityAction (UnityEngine.Events), written for this project.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
        // A copy for an instantiated component: the same calls, a list of its own.
        internal T Copy<T>() where T : UnityEvent, new()
        {
            T e = new T();
            e.calls.AddRange(calls);
            return e;
        }
    }
}
