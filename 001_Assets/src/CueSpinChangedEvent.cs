/*
 * Event that carries spin x and y as floats. ChangeInProgress defaults to true unless the caller
 * passes false.
 */
using Assets.Scripts.Pool.Events;

public class CueSpinChangedEvent : AbstractEvent
{
    public float x;
    public float y;
    public bool ChangeInProgress;

    public CueSpinChangedEvent(float x, float y, bool changeInProgress = true)
    {
        this.x = x;
        this.y = y;
        this.ChangeInProgress = changeInProgress;
    }
}
