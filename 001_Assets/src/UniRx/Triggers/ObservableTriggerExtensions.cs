/*
 * Gives any UI component drag and end-drag streams by finding or attaching the matching trigger on
 * its game object and returning that trigger's subject. Repeated calls therefore share one trigger
 * and one stream.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// Streams of a UI component's events, through a trigger component added to its game object on
    /// first use.
    /// </summary>
    public static class ObservableTriggerExtensions
    {
        public static IObservable<PointerEventData> OnDragAsObservable(this UIBehaviour component)
        {
            // A missing component yields a fresh subject that nothing feeds, so callers can
            // subscribe without a null check. Unity's overloaded equality also treats destroyed
            // objects as null here.
            if (component == null || component.gameObject == null)
            {
                return new Subject<PointerEventData>();
            }
            return GetOrAddComponent<ObservableDragTrigger>(component.gameObject).OnDragAsObservable();
        }

        public static IObservable<PointerEventData> OnEndDragAsObservable(this UIBehaviour component)
        {
            if (component == null || component.gameObject == null)
            {
                return new Subject<PointerEventData>();
            }
            return GetOrAddComponent<ObservableEndDragTrigger>(component.gameObject).OnEndDragAsObservable();
        }

        private static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }
            return component;
        }
    }
}
