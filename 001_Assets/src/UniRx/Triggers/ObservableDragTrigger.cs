/*
 * Exposes a drag stream backed by a subject created on the first request. OnDrag forwards each
 * PointerEventData to it, and destroying the object completes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// Turns the drag events its game object receives into a stream.
    /// </summary>
    public class ObservableDragTrigger : MonoBehaviour
    {
        private Subject<PointerEventData> onDrag;

        public void OnDrag(PointerEventData eventData)
        {
            // Until someone asks for the stream, events are dropped rather than buffered.
            if (onDrag != null)
            {
                onDrag.OnNext(eventData);
            }
        }

        public IObservable<PointerEventData> OnDragAsObservable()
        {
            return onDrag ?? (onDrag = new Subject<PointerEventData>());
        }

        private void OnDestroy()
        {
            if (onDrag != null)
            {
                onDrag.OnCompleted();
            }
        }
    }
}
