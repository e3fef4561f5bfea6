/*
 * Scales the event system's drag threshold by the canvas scale factor, so a drag needs the same
 * canvas distance at any resolution.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemDragSetter : MonoBehaviour
{
    [SerializeField] private Canvas mainCanvas;
    [SerializeField] private int dragThreshold = 5;

    private EventSystem eventSystem = null;

    private void Start()
    {
        eventSystem = GetComponent<EventSystem>();
        if (mainCanvas != null && eventSystem != null)
        {
            // For example, 5 at scale 2.5 gives 12 pixels, since the cast truncates.
            eventSystem.pixelDragThreshold = (int) (dragThreshold * mainCanvas.scaleFactor);
        }
    }
}
