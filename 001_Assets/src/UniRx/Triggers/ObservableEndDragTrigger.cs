/*
 * Exposes end-drag events as a stream. The explicit IEndDragHandler method forwards each event to
 * a subject created when the stream is first requested, and OnDestroy completes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    /// <summary>
    /// Turns the end-drag events its game object receives into a stream.
    /// </summary>
    public class ObservableEndDragTrigger : MonoBehaviour, IEndDragHandler
    {
        private Subject<PointerEventData> onEndDrag;

        void IEndDragHandler.OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag.OnNext(eventData);
            }
        }

        public IObservable<PointerEventData> OnEndDragAsObservable()
        {
            // Every caller gets the same subject, so all subscribers share one stream of events.
            return onEndDrag ?? (onEndDrag = new Subject<PointerEventData>());
        }

        private void OnDestroy()
        {
            if (onEndDrag != null)
            {
                onEndDrag.OnCompleted();
            }
        }
    }
}
