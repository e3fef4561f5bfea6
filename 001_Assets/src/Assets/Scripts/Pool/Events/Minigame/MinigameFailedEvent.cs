/*
 * Event with no payload, so the type alone is the signal.
 */
using Assets.Scripts.Pool.Events;

namespace Assets.Scripts.Pool.Events.Minigame
{
    class MinigameFailedEvent : AbstractEvent
    {
        public MinigameFailedEvent() { }
    }
}
