// Stand-in for Unity's EventSystem, pointer event data, ExecuteEvents and the handler interfaces
// (UnityEngine.EventSystems), written for this project. No input module: the host or a test
// sends pointer events with ExecuteEvents.Execute, which keeps each pointer's state here.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    /// <summary>
    /// These three drag interfaces declare no method in this stub, while Unity's declare
    /// OnBeginDrag, OnDrag and OnEndDrag, and ExecuteEvents here has no drag functors.
    /// </summary>
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();

        /// <summary>
        /// The most recently enabled system is current in this stub, while Unity returns the first
        /// one in its list of enabled systems.
        /// </summary>
        public static EventSystem current { get { return systems.Count > 0 ? systems[systems.Count - 1] : null; } }
        public int pixelDragThreshold = 10;

        protected override void OnEnable() { systems.Remove(this); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        // True while the pointer (-1 for the mouse, else the touch id) is over an object that got
        // its pointer-enter and no pointer-exit since.
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }
        public bool IsPointerOverGameObject(int pointerId)
        {
            PointerEventData d;
            return pointers.TryGetValue(pointerId, out d) && d.pointerEnter != null;
        }

        internal void Track(PointerEventData data) { pointers[data.pointerId] = data; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only the left button exists in this stub, while Unity's InputButton also has Right and
        /// Middle.
        /// </summary>
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId = -1;
        public Vector2 position;
        public Vector2 delta;
        public InputButton button;
        public GameObject pointerEnter;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);

        // Calls the handler on every enabled component of target that implements T; true if any did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            PointerEventData p = eventData as PointerEventData;
            if (p != null)
            {
                // In Unity the input module sets pointerEnter. Here Execute sets it on an enter
                // event and clears it on an exit event only when the exit is for the same object
                // that was entered.
                if ((object)functor == pointerEnterHandler) p.pointerEnter = target;
                else if ((object)functor == pointerExitHandler && p.pointerEnter == target) p.pointerEnter = null;
                if (EventSystem.current != null) EventSystem.current.Track(p);
            }
            bool any = false;
            foreach (T handler in target.GetComponents<T>())
            {
                Behaviour b = handler as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                functor(handler, eventData);
                any = true;
            }
            return any;
        }
    }
}
