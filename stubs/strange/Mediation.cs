// Stand-in for StrangeIoC's View and mediation binder (strange.extensions.mediation), written for this project from its callers.
using System;
using System.Collections.Generic;
using strange.extensions.context.api;
using strange.extensions.context.impl;
using strange.extensions.injector.impl;
using UnityEngine;

namespace strange.extensions.mediation.impl
{
    // A MonoBehaviour that registers with its context: injected, given its mediators, then OnRegister.
    public class View : MonoBehaviour
    {
        private static readonly List<View> pending = new List<View>();
        // Not copied by Instantiate, so a copy registers on its own.
        [NonSerialized]
        private IContext context;

        [field: NonSerialized]
        public bool registeredWithContext { get; set; }

        protected virtual void Awake()
        {
            Register();
        }

        // Registers here if Awake did not (a subclass hid it, or no context existed yet).
        protected virtual void Start()
        {
            Register();
        }

        protected virtual void OnDestroy()
        {
            pending.Remove(this);
            if (registeredWithContext)
                context.RemoveView(this);
        }

        protected virtual void OnRegister()
        {
        }

        protected virtual void OnRemove()
        {
        }

        internal void CallOnRegister()
        {
            OnRegister();
        }

        internal void CallOnRemove()
        {
            OnRemove();
        }

        // The nearest ContextView up the parents with a context, else the first context made.
        private void Register()
        {
            if (registeredWithContext)
                return;
            context = MVCSContext.firstContext;
            for (Transform t = transform; t != null; t = t.parent)
            {
                ContextView cv = t.GetComponent<ContextView>();
                if (cv != null && cv.context != null)
                {
                    context = cv.context;
                    break;
                }
            }
            if (context == null)
            {
                if (!pending.Contains(this))
                    pending.Add(this);
                return;
            }
            pending.Remove(this);
            context.AddView(this);
        }

        internal static void RegisterPending()
        {
            foreach (View v in pending.ToArray())
                v.Register();
        }
    }

    public class MediationBinding
    {
        internal readonly List<Type> mediators = new List<Type>();

        public MediationBinding To<T>() where T : MonoBehaviour
        {
            mediators.Add(typeof(T));
            return this;
        }
    }

    public class MediationBinder
    {
        private readonly Dictionary<Type, MediationBinding> bindings = new Dictionary<Type, MediationBinding>();

        public MediationBinding Bind<T>() where T : View
        {
            MediationBinding binding;
            if (!bindings.TryGetValue(typeof(T), out binding))
                bindings[typeof(T)] = binding = new MediationBinding();
            return binding;
        }

        // Adds each mediator the view's type is bound to (unless already there) and injects it;
        // a mediator that is itself a View registers on its own when it awakes.
        internal void Mediate(View view, InjectionBinder injectionBinder)
        {
            MediationBinding binding;
            if (!bindings.TryGetValue(view.GetType(), out binding))
                return;
            foreach (Type t in binding.mediators)
            {
                Component c = view.GetComponent(t);
                if (c == null)
                    c = view.gameObject.AddComponent(t);
                if (!(c is View))
                    injectionBinder.Inject(c);
            }
        }

        internal void Unmediate(View view)
        {
            MediationBinding binding;
            if (!bindings.TryGetValue(view.GetType(), out binding))
                return;
            foreach (Type t in binding.mediators)
            {
                Component c = view.GetComponent(t);
                if (c != null)
                    UnityEngine.Object.Destroy(c);
            }
        }
    }
}
