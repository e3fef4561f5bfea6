using UnityEngine;

		
/// <summary>
/// The match controller emits this event to update the move time based for the current match on a device.
/// This event is fired on every frame..
/// </summary>
public class UpdateMoveTimeEvent : AbstractEvent
{
    public float time;
    /// <summary>
    /// Fraction of the turn time, used to draw the turn graphic.
    /// </summary>
    public float turnTimeRatio;	// used for the turn graphic.

    public UpdateMoveTimeEvent(float time, float turnTimeRatio)
    {
        this.time = time;
        this.turnTimeRatio = turnTimeRatio;
    }
}
