// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// The UI event system: no pointer is ever over the UI headless; ExecuteEvents really calls the handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnDestroy() { }

    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The event system last enabled (the scene's one).</summary>
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }
        public int pixelDragThreshold { get; set; } = 5;

        /// <summary>Headless there is no pointer, so it is never over a UI object.</summary>
        public bool IsPointerOverGameObject() { return false; }

        public bool IsPointerOverGameObject(int pointerId) { return false; }

        void OnEnable() { current = this; }

        void OnDisable() { if (current == this) current = null; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler
        {
            get { return (h, d) => h.OnPointerEnter((PointerEventData)d); }
        }

        /// <summary>Calls the function on every active handler of type T on the target; true if there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            List<T> handlers = new List<T>();
            foreach (T h in target.GetComponents<T>())
            {
                Behaviour b = h as Behaviour;
                if (b == null || b.isActiveAndEnabled) handlers.Add(h);
            }
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }
}
