// Stand-in for StrangeIoC's injector (InjectAttribute, PostConstruct, injection binder), written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Reflection;
using strange.extensions.injector.api;
using UnityEngine;

// Marks a property or field filled by the injection binder, by type.
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public class InjectAttribute : Attribute
{
}

// Marks a method called once the instance's [Inject] members are filled.
[AttributeUsage(AttributeTargets.Method)]
public class PostConstructAttribute : Attribute
{
}

namespace strange.extensions.injector.api
{
    public class InjectionException : Exception
    {
        public InjectionException(string message) : base(message)
        {
        }
    }
}

namespace strange.extensions.injector.impl
{
    public class InjectionBinding
    {
        public readonly Type key;
        public object value { get; internal set; }
        public bool isSingleton { get; private set; }
        public bool isCrossContext { get; private set; }
        internal InjectionBinder binder;

        internal InjectionBinding(InjectionBinder binder, Type key)
        {
            this.binder = binder;
            this.key = key;
        }

        public InjectionBinding ToSingleton()
        {
            isSingleton = true;
            return this;
        }

        public InjectionBinding ToValue(object v)
        {
            value = v;
            isSingleton = true;
            return this;
        }

        // Moves the binding to the binder every context shares.
        public InjectionBinding CrossContext()
        {
            if (isCrossContext)
                return this;
            binder.Remove(this);
            isCrossContext = true;
            binder = InjectionBinder.crossContextBinder;
            binder.Add(this);
            return this;
        }
    }

    public class InjectionBinder
    {
        private static InjectionBinder cross;
        private static readonly Dictionary<Type, List<MemberInfo>> injectMembers = new Dictionary<Type, List<MemberInfo>>();
        private static readonly Dictionary<Type, List<MethodInfo>> postConstructs = new Dictionary<Type, List<MethodInfo>>();
        private readonly Dictionary<Type, InjectionBinding> bindings = new Dictionary<Type, InjectionBinding>();

        public static InjectionBinder crossContextBinder
        {
            get { return cross ?? (cross = new InjectionBinder()); }
        }

        // Forgets the shared bindings, once no context is left.
        internal static void ResetCrossContext()
        {
            cross = null;
        }

        internal void Add(InjectionBinding b)
        {
            bindings[b.key] = b;
        }

        internal void Remove(InjectionBinding b)
        {
            InjectionBinding found;
            if (bindings.TryGetValue(b.key, out found) && found == b)
                bindings.Remove(b.key);
        }

        // Hands back the existing binding of the type (this context's or a cross-context one) to change it.
        public InjectionBinding Bind<T>()
        {
            return Bind(typeof(T));
        }

        public InjectionBinding Bind(Type type)
        {
            InjectionBinding b = GetBinding(type);
            if (b == null)
            {
                b = new InjectionBinding(this, type);
                Add(b);
            }
            return b;
        }

        public InjectionBinding ReBind<T>()
        {
            return ReBind(typeof(T));
        }

        public InjectionBinding ReBind(Type type)
        {
            Unbind(type);
            return Bind(type);
        }

        public void Unbind(Type type)
        {
            if (!bindings.Remove(type) && this != crossContextBinder)
                crossContextBinder.bindings.Remove(type);
        }

        public InjectionBinding GetBinding(Type type)
        {
            InjectionBinding b;
            if (bindings.TryGetValue(type, out b))
                return b;
            if (this != crossContextBinder && crossContextBinder.bindings.TryGetValue(type, out b))
                return b;
            return null;
        }

        public T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        public object GetInstance(Type type)
        {
            InjectionBinding b = GetBinding(type);
            if (b == null)
                throw new InjectionException("No binding for " + type.FullName);
            if (b.value != null)
                return b.value;
            // This stub always builds the key type itself. StrangeIoC instead lets a binding name
            // a separate concrete class through To, which this stub lacks, so an interface key
            // here only works through ToValue.
            Type c = b.key;
            if (c.IsAbstract || c.IsInterface)
                throw new InjectionException("Binding of " + type.FullName + " names no class to make");
            object o;
            if (typeof(Component).IsAssignableFrom(c))
            {
                GameObject go = new GameObject(c.Name);
                if (b.isSingleton)
                    UnityEngine.Object.DontDestroyOnLoad(go);
                o = go.AddComponent(c);
            }
            else
                o = Activator.CreateInstance(c, true);
            // Kept before injection, so a singleton that its own members need is found.
            if (b.isSingleton)
                b.value = o;
            Inject(o);
            return o;
        }

        public void Inject(object target)
        {
            Inject(target, null, null);
        }

        // Fills target's [Inject] members; a member whose type takes one of args' types gets that argument.
        public void Inject(object target, Type[] argTypes, object[] args)
        {
            Type type = target.GetType();
            bool[] used = argTypes == null ? null : new bool[argTypes.Length];
            foreach (MemberInfo m in InjectMembers(type))
            {
                PropertyInfo p = m as PropertyInfo;
                Type memberType = p != null ? p.PropertyType : ((FieldInfo)m).FieldType;
                object value = null;
                bool found = false;
                for (int i = 0; used != null && i < argTypes.Length && !found; i++)
                {
                    if (!used[i] && memberType.IsAssignableFrom(argTypes[i]))
                    {
                        used[i] = found = true;
                        value = args[i];
                    }
                }
                if (!found && GetBinding(memberType) == null)
                    throw new InjectionException("No binding for " + memberType.FullName + ", which " + type.FullName + "." + m.Name + " needs");
                if (!found)
                    value = GetInstance(memberType);
                if (p != null)
                    p.SetValue(target, value);
                else
                    ((FieldInfo)m).SetValue(target, value);
            }
            foreach (MethodInfo pc in PostConstructs(type))
                pc.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        private static List<MemberInfo> InjectMembers(Type type)
        {
            List<MemberInfo> list;
            if (injectMembers.TryGetValue(type, out list))
                return list;
            list = new List<MemberInfo>();
            List<MethodInfo> methods = new List<MethodInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(flags))
                    if (p.IsDefined(typeof(InjectAttribute), true))
                        list.Add(p);
                foreach (FieldInfo f in t.GetFields(flags))
                    if (f.IsDefined(typeof(InjectAttribute), true))
                        list.Add(f);
                foreach (MethodInfo mi in t.GetMethods(flags))
                    if (mi.IsDefined(typeof(PostConstructAttribute), true) && mi.GetBaseDefinition().DeclaringType == t)
                        methods.Insert(0, mi);
            }
            injectMembers[type] = list;
            postConstructs[type] = methods;
            return list;
        }

        private static List<MethodInfo> PostConstructs(Type type)
        {
            InjectMembers(type);
            return postConstructs[type];
        }
    }
}
