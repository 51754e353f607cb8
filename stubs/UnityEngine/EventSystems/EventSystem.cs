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
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        readonly Dictionary<int, PointerEventData> pointers = new Dictionary<int, PointerEventData>();
        GameObject selected;

        public static EventSystem current { get { return systems.Count > 0 ? systems[systems.Count - 1] : null; } }
        public int pixelDragThreshold = 10;
        public GameObject currentSelectedGameObject { get { return selected; } }

        protected override void OnEnable() { systems.Remove(this); systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        public void SetSelectedGameObject(GameObject go) { selected = go; }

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
        protected EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId = -1;
        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public int clickCount;
        public bool dragging;
        public InputButton button;
        public GameObject pointerEnter;
        public GameObject pointerDrag;
        public RaycastResult pointerCurrentRaycast;
        public RaycastResult pointerPressRaycast;
        public GameObject pointerPress;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

        // Calls the handler on every enabled component of target that implements T; true if any did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            PointerEventData p = eventData as PointerEventData;
            if (p != null)
            {
                if ((object)functor == pointerEnterHandler) p.pointerEnter = target;
                else if ((object)functor == pointerExitHandler && p.pointerEnter == target) p.pointerEnter = null;
                else if ((object)functor == pointerDownHandler) { p.pointerPress = target; p.pressPosition = p.position; }
                else if ((object)functor == beginDragHandler) { p.pointerDrag = target; p.dragging = true; }
                else if ((object)functor == endDragHandler) p.dragging = false;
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

        // Like Execute, on target or the nearest parent that handles T; returns that object.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (t.GetComponent<T>() != null && Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }
}
