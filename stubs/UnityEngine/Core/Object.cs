// Stand-in for Unity's Object, Component and Behaviour (UnityEngine), written for this project.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        int id = nextId++;
        string objName;
        internal bool destroyed;

        public virtual string name { get { return objName; } set { objName = value; } }
        public override int GetHashCode() { return id; }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override string ToString() { return (destroyed ? "null" : name) + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // A copy made by Instantiate for non-GameObject objects (assets); subclasses copy deeper state.
        internal virtual Object CloneAsset()
        {
            Object c = (Object)MemberwiseClone();
            c.id = nextId++;
            return c;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldSpace) where T : Object
        {
            return (T)Clone(original, parent, worldSpace, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, true, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, true, new KeyValuePair<Vector3, Quaternion>(position, rotation));
        }

        static Object Clone(Object original, Transform parent, bool worldSpace, KeyValuePair<Vector3, Quaternion>? pose)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                Object c = original.CloneAsset();
                c.name = original.name + "(Clone)";
                return c;
            }
            GameObjectCloner.Copy(go, parent, worldSpace, pose, out Dictionary<Object, Object> map);
            return map[original];
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineLoop.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            // Assets are destroyed here like any other object, and DestroyImmediate has no
            // allowDestroyingAssets overload, while Unity refuses to destroy an asset unless that
            // argument is true.
            if (!IsNull(obj)) obj.DestroyNow();
        }

        internal virtual void DestroyNow() { destroyed = true; }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // An object under a parent marks its root here, while Unity warns that
            // DontDestroyOnLoad only works for root GameObjects or their components. An asset that
            // is neither a GameObject nor a Component is ignored here.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
        // Live objects only: what is active in the scene, not assets.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        /// <summary>
        /// An undefined tag just gives false here, while Unity logs an error when CompareTag is
        /// given a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) { return go.tag == t; }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { go.GetComponents(results); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
        public void SendMessageUpwards(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            go.SendMessageUpwards(method, value, options);
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform tears down its whole GameObject in this stub, while Unity
            // refuses with an error saying the transform may not be destroyed and the game object
            // should be destroyed instead.
            if (this is Transform && !go.destroyed) { go.DestroyNow(); return; }
            OnRemoving();
            destroyed = true;
            go.components.Remove(this);
        }

        // Called before the component goes away (MonoBehaviour: OnDisable/OnDestroy).
        internal virtual void OnRemoving() { }
        // Called on a copy made by Instantiate, after its fields were copied from the original.
        internal virtual void CopiedFrom(Component original, Dictionary<Object, Object> map) { }
        // Called when the hierarchy's active state may have changed.
        internal virtual void ActiveChanged() { }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get { return on; }
            set { if (on != value) { on = value; ActiveChanged(); } }
        }
        public bool isActiveAndEnabled { get { return on && go != null && go.activeInHierarchy; } }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    static class GameObjectCloner
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static GameObject Copy(GameObject src, Transform parent, bool worldSpace, KeyValuePair<Vector3, Quaternion>? pose,
            out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Shell(src, map, pairs);
            Transform rt = root.transform, st = src.transform;
            // Attached quietly: the copy comes to life below, once its fields are set.
            if (parent != null) rt.AttachTo(parent);
            if (pose.HasValue)
            {
                rt.position = pose.Value.Key;
                rt.rotation = pose.Value.Value;
            }
            else if (parent != null && worldSpace)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyFields(p.Key, p.Value, map);
            // Bring the new tree to life: Awake/OnEnable on what is active.
            root.transform.MarkLive(true);
            return root;
        }

        static GameObject Shell(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name + (map.Count == 0 ? "(Clone)" : ""), map.Count == 0);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfValue = src.activeSelf;
            map[src] = go;
            Transform s = src.transform;
            if (s is RectTransform && !(go.transform is RectTransform)) go.UseRectTransform();
            go.transform.CopyLocal(s);
            map[s] = go.transform;
            foreach (Component c in src.components.ToArray())
            {
                if (c is Transform || c.destroyed) continue;
                Component n = go.AttachSilently(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            for (int i = 0; i < s.childCount; i++)
            {
                GameObject child = Shell(s.GetChild(i).gameObject, map, pairs);
                child.transform.AttachTo(go.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                // Engine parts keep all their state; game scripts copy what Unity serializes.
                bool engine = t.Assembly == typeof(Object).Assembly && (t.Namespace ?? "").StartsWith("UnityEngine");
                foreach (FieldInfo f in t.GetFields(All))
                    if (!f.IsStatic && !f.IsLiteral && (engine || Serialized(f)))
                        f.SetValue(to, Remap(f.GetValue(from), map, 0));
            }
            to.CopiedFrom(from, map);
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            // The element check recurses, so a list of lists or an array of lists passes here.
            // Unity's serializer does not serialize such nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            bool unity = (t.Namespace ?? "").StartsWith("UnityEngine");
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || (t.IsGenericType && !unity)) return false;
            return t.IsSerializable || unity;
        }

        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        // A copy as Unity's serializer makes it: references into the copied tree remapped, lists and data objects new.
        internal static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            // A call on an object of the copied tree (a UnityEvent's persistent call) goes to its copy.
            if (v is Delegate d && d.Target is Object dt && map.TryGetValue(dt, out Object nt)) return Delegate.CreateDelegate(d.GetType(), nt, d.Method);
            if (v == null || v is string || v is Delegate) return v;
            if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || depth > 8) return v;
            if (v is Array arr)
            {
                Array copy = (Array)arr.Clone();
                if (!t.GetElementType().IsPrimitive)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                System.Collections.IList copy = (System.Collections.IList)Activator.CreateInstance(t);
                foreach (object e in (System.Collections.IList)v) copy.Add(Remap(e, map, depth + 1));
                return copy;
            }
            if (t.IsValueType && (t.Namespace ?? "").StartsWith("UnityEngine")) return v;
            if (!SerializableType(t)) return v;
            object c = memberwise.Invoke(v, null);
            for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
                foreach (FieldInfo f in b.GetFields(All))
                    if (!f.IsStatic && !f.IsLiteral) f.SetValue(c, Remap(f.GetValue(c), map, depth + 1));
            return c;
        }
    }
}
