/*
 * Event carrying a cue position and a zoom duration, which defaults to 3.
 */
using UnityEngine;

public class TableCamZoomInEvent : AbstractEvent
{
    public Vector3 CuePosition;
    public float Duration;

    public TableCamZoomInEvent(Vector3 cuePosition, float duration = 3)
    {
        this.CuePosition = cuePosition;
        this.Duration = duration;
    }
}
