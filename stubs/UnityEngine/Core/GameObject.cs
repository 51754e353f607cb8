// Stand-in for Unity's GameObject (UnityEngine), written for this project: components, active state, Find, tags, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool dormant;      // a root that is not in the scene: an asset, or a copy being built
        internal bool keepOnLoad;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components) AddComponent(t);
        }
        internal GameObject(string name, bool asDormant)
        {
            this.name = name;
            dormant = asDormant;
            tag = "Untagged";
            tr = (Transform)AttachSilently(typeof(Transform));
            EngineLoop.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when a tag is set that
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; }
        /// <summary>
        /// Any int is stored as the layer here, while Unity only accepts layers 0 to 31 and logs an
        /// error for others.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!activeSelfValue || destroyed) return false;
                Transform p = tr.parent;
                return p != null ? p.gameObject.activeInHierarchy : !dormant;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object makes SetActive return quietly in this stub, while Unity throws a
            // MissingReferenceException when a destroyed GameObject is used.
            if (activeSelfValue == value || destroyed) return;
            activeSelfValue = value;
            tr.RefreshActive();
        }

        internal Component AttachSilently(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
            return c;
        }

        // Swap the plain Transform for a RectTransform, keeping place, parent and children.
        internal RectTransform UseRectTransform()
        {
            if (tr is RectTransform r) return r;
            RectTransform n = new RectTransform();
            n.go = this;
            n.TakeOver(tr);
            components[components.IndexOf(tr)] = n;
            tr.destroyed = true;
            tr = n;
            return n;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) return UseRectTransform();
            if (typeof(Transform).IsAssignableFrom(type)) return tr;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            Component c = AttachSilently(type);
            c.ActiveChanged();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() { List<T> l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in components) if (c is T t && !c.destroyed) results.Add(t);
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> l = new List<T>();
            GetComponentsInChildren(includeInactive, l);
            return l.ToArray();
        }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            Collect(tr, includeInactive, c => { if (c is T t) results.Add(t); });
        }
        static void Collect(Transform t, bool includeInactive, Action<Component> add)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components.ToArray()) if (!c.destroyed) add(c);
            for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), includeInactive, add);
        }

        public T GetComponentInParent<T>()
        {
            T[] all = GetComponentsInParent<T>(false);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> l = new List<T>();
            for (Transform t = tr; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (Component c in t.gameObject.components) if (c is T x && !c.destroyed) l.Add(x);
            return l.ToArray();
        }

        // Calls the method on every script of this object that has it.
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Receive(method, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        // Calls the method on every script of this object and its ancestors that has it.
        public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (Transform t = tr; t != null; t = t.parent) any |= t.gameObject.Receive(method, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        bool Receive(string method, object value)
        {
            bool any = false;
            if (activeInHierarchy)
                foreach (Component c in components.ToArray())
                    if (c is MonoBehaviour m && !c.destroyed && m.Find(method) != null)
                    {
                        any = true;
                        m.Call(method, value);
                    }
            return any;
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject g in EngineLoop.SceneObjects())
            {
                if (g.name != parts[0] || !g.activeInHierarchy) continue;
                if (name.StartsWith("/") && g.transform.parent != null) continue;
                if (parts.Length == 1) return g;
                Transform t = g.transform.Find(name.TrimStart('/').Substring(parts[0].Length + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Children first go dark, then everything is torn down.
            List<GameObject> tree = new List<GameObject>();
            Gather(tr, tree);
            foreach (GameObject g in tree)
                foreach (Component c in g.components.ToArray())
                    if (!c.destroyed && !(c is Transform)) { c.OnRemoving(); c.destroyed = true; }
            if (tr.parent != null) tr.parent.children.Remove(tr);
            tr.parentT = null;
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components) c.destroyed = true;
                g.destroyed = true;
                EngineLoop.objects.Remove(g);
            }
        }
        static void Gather(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (Transform c in t.children) Gather(c, into);
        }
    }
}
