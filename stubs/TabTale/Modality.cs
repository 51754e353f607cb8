// Stand-in for TabTale's modality manager, modal handles and AppModalView (TabTale), written for this project from their callers.
// A stack of open modals, each made from Resources.Load<GameObject>(path) under the scene's canvas.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TabTale
{
    public enum IModalMaskType
    {
        Masked,
        NonMasked
    }

    public interface IModalHandle
    {
        // The modal's root object.
        GameObject Parent { get; }
        event Action<IModalHandle> CloseCompleteEvent;
        void Close();
    }

    public interface IModalityManager
    {
        bool IsModalPresent { get; }
        IModalHandle Add(IModalHandle handle, bool closeOnBack = false, bool hideBelow = false);
        void CloseAllModals();
    }

    public class AppModalHandle : IModalHandle
    {
        public readonly string path;
        public readonly IModalMaskType maskType;
        internal ModalityManager manager;
        internal AppModalView view;
        internal bool closeOnBack;
        internal List<GameObject> hidden = new List<GameObject>();

        public AppModalHandle(string path, IModalMaskType maskType = IModalMaskType.Masked)
        {
            this.path = path;
            this.maskType = maskType;
        }

        public GameObject Parent
        {
            get { return view != null ? view.gameObject : null; }
        }

        public event Action<IModalHandle> CloseCompleteEvent;

        public void Close()
        {
            if (manager != null)
                manager.Close(this);
        }

        internal void OnClosed()
        {
            if (CloseCompleteEvent != null)
                CloseCompleteEvent(this);
        }
    }

    // On each modal's root: closes it, or is closed with it when the object goes (a scene change).
    public class AppModalView : MonoBehaviour, IBackButtonListener
    {
        [NonSerialized]
        internal AppModalHandle handle;

        public void Close()
        {
            if (handle != null)
                handle.Close();
            else
                Destroy(gameObject);
        }

        public bool HandleBackButtonPress()
        {
            Close();
            return true;
        }

        private void OnDestroy()
        {
            if (handle != null)
                handle.Close();
        }
    }

    public class ModalityManager : IModalityManager
    {
        [Inject]
        public IBackButtonService backButtonService { get; set; }

        private readonly List<AppModalHandle> modals = new List<AppModalHandle>();

        public bool IsModalPresent
        {
            get { return modals.Count > 0; }
        }

        // The open modals, bottom first.
        public List<IModalHandle> OpenModals
        {
            get { return new List<IModalHandle>(modals); }
        }

        // Opens the modal on top. closeOnBack: the back key closes it; hideBelow: the modals under it
        // are hidden until it closes.
        public IModalHandle Add(IModalHandle modal, bool closeOnBack = false, bool hideBelow = false)
        {
            AppModalHandle handle = (AppModalHandle)modal;
            if (hideBelow)
            {
                foreach (AppModalHandle below in modals)
                {
                    if (below.view != null && below.view.gameObject.activeSelf)
                    {
                        below.view.gameObject.SetActive(false);
                        handle.hidden.Add(below.view.gameObject);
                    }
                }
            }
            GameObject prefab = Resources.Load<GameObject>(handle.path);
            Canvas canvas = Object.FindObjectOfType<Canvas>();
            GameObject go = prefab == null ? new GameObject(handle.path)
                : canvas != null ? Object.Instantiate(prefab, canvas.transform) : Object.Instantiate(prefab);
            handle.manager = this;
            handle.closeOnBack = closeOnBack;
            handle.view = go.GetComponent<AppModalView>();
            if (handle.view == null)
                handle.view = go.AddComponent<AppModalView>();
            handle.view.handle = handle;
            modals.Add(handle);
            if (closeOnBack)
                backButtonService.AddListener(handle.view);
            return handle;
        }

        public void CloseAllModals()
        {
            for (int i = modals.Count - 1; i >= 0; i--)
            {
                if (i < modals.Count)
                    Close(modals[i]);
            }
        }

        internal void Close(AppModalHandle handle)
        {
            if (!modals.Remove(handle))
                return;
            if (handle.closeOnBack)
                backButtonService.RemoveListener(handle.view);
            if (handle.view != null)
                Object.Destroy(handle.view.gameObject);
            foreach (GameObject go in handle.hidden)
            {
                if (go != null)
                    go.SetActive(true);
            }
            handle.hidden.Clear();
            handle.OnClosed();
        }
    }
}
