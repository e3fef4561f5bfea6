/*
 * Event carrying the new attractivity value as a long.
 */
namespace Assets.Scripts.Pool.Events.User
{
    internal class AttractivityChangedEvent : AbstractEvent
    {
        public long Attractivity;

        public AttractivityChangedEvent(long attractivity)
        {
            Attractivity = attractivity;
        }
    }
}
