/*
 * Event carrying the RaycastHit from a click in the scene.
 */
using UnityEngine;

public class ClickedInSceneEvent : AbstractEvent
{
    public RaycastHit Hit;

    public ClickedInSceneEvent(RaycastHit hit)
    {
        Hit = hit;
    }
}
