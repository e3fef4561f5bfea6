/*
 * Event with no payload, so the type alone is the signal.
 */
using Assets.Scripts.Pool.Events;

public class PhysxAnimationFinishedEvent : AbstractEvent
{
    public PhysxAnimationFinishedEvent() { }
}
