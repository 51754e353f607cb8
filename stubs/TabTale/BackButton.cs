// Stand-in for TabTale's back-button service (TabTale), written for this project from its callers.
// Listeners in the order they subscribed; the back key goes to the latest first.
using System.Collections.Generic;

namespace TabTale
{
    public interface IBackButtonListener
    {
        bool HandleBackButtonPress();
    }

    public interface IBackButtonService
    {
        void AddListener(IBackButtonListener listener);
        void RemoveListener(IBackButtonListener listener);
    }

    // What the map's popup shows, for the back key and the analytics of leaving the map.
    public static class BackButtonHandleType
    {
        public const int Noting = 0;
        public const int RankBar = 1;
    }

    public class BackButtonService : IBackButtonService
    {
        private readonly List<IBackButtonListener> listeners = new List<IBackButtonListener>();

        // Subscribing again moves a listener to the top.
        public void AddListener(IBackButtonListener listener)
        {
            listeners.Remove(listener);
            listeners.Add(listener);
        }

        public void RemoveListener(IBackButtonListener listener)
        {
            listeners.Remove(listener);
        }

        // The back key, for the host or a test (the device key): the top listener gets it, and one
        // that does not handle it passes it down. Destroyed listeners are dropped. Returns whether one handled it.
        public bool PressBack()
        {
            listeners.RemoveAll(l => l is UnityEngine.Object && (UnityEngine.Object)l == null);
            for (int i = listeners.Count - 1; i >= 0; i--)
            {
                if (i < listeners.Count && listeners[i].HandleBackButtonPress())
                    return true;
            }
            return false;
        }
    }
}
