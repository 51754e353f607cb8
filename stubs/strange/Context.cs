// Stand-in for StrangeIoC's contexts (strange.extensions.context: IContext, MVCSContext, ContextView), written for this project from its callers.
using System.Collections.Generic;
using strange.extensions.command.impl;
using strange.extensions.context.api;
using strange.extensions.injector.impl;
using strange.extensions.mediation.impl;
using UnityEngine;

namespace strange.extensions.context.api
{
    public interface IContext
    {
        void AddView(View view);
        void RemoveView(View view);
    }
}

namespace strange.extensions.context.impl
{
    // The MonoBehaviour a context belongs to; views under it register with that context.
    public class ContextView : MonoBehaviour
    {
        [field: System.NonSerialized]
        public IContext context { get; set; }
    }

    // Put on the context's GameObject: registers views that awoke before any context, once the
    // derived contexts' constructors have bound everything, and ends the context with the GameObject.
    internal class ContextLink : MonoBehaviour
    {
        [System.NonSerialized]
        internal MVCSContext context;

        private void Start()
        {
            View.RegisterPending();
        }

        private void OnDestroy()
        {
            if (context != null)
                context.End();
        }
    }

    public class MVCSContext : IContext
    {
        public static MVCSContext firstContext;
        private static readonly List<MVCSContext> contexts = new List<MVCSContext>();

        public InjectionBinder injectionBinder { get; private set; }
        public CommandBinder commandBinder { get; private set; }
        public MediationBinder mediationBinder { get; private set; }

        public MVCSContext(MonoBehaviour view)
        {
            injectionBinder = new InjectionBinder();
            commandBinder = new CommandBinder(injectionBinder);
            mediationBinder = new MediationBinder();
            if (view is ContextView)
                ((ContextView)view).context = this;
            if (firstContext == null)
                firstContext = this;
            contexts.Add(this);
            if (view != null)
                view.gameObject.AddComponent<ContextLink>().context = this;
        }

        public void AddView(View view)
        {
            injectionBinder.Inject(view);
            view.registeredWithContext = true;
            mediationBinder.Mediate(view, injectionBinder);
            view.CallOnRegister();
        }

        public void RemoveView(View view)
        {
            mediationBinder.Unmediate(view);
            view.registeredWithContext = false;
            view.CallOnRemove();
        }

        // Drops this context's command bindings; the last context gone also forgets cross-context bindings.
        internal void End()
        {
            commandBinder.UnbindAll();
            contexts.Remove(this);
            if (firstContext == this)
                firstContext = contexts.Count > 0 ? contexts[0] : null;
            if (contexts.Count == 0)
                InjectionBinder.ResetCrossContext();
        }
    }
}
