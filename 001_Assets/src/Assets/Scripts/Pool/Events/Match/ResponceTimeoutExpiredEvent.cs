/*
 * Event with no payload, so the type alone is the signal.
 */
using Assets.Scripts.Pool.Events;

namespace Assets.Scripts.Pool.Events.Match
{
    class ResponceTimeoutExpiredEvent : AbstractEvent
    {
    }
}
