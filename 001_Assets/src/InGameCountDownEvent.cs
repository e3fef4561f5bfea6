/*
 * Event that carries a single EventStatus value for the countdown.
 */
using Assets.Scripts.Pool.Events;

public class InGameCountDownEvent : AbstractEvent
{
    public EventStatus Status;
    public InGameCountDownEvent(EventStatus status)
    {
        Status = status;
    }
}
