/*
 * Event carrying an aim update as direction and spin Vector2i values, stored exactly as they were
 * passed.
 */
using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Events.Platform.Room
{
    public class RoomAimChangedEvent : AbstractEvent
    {
        public Vector2i direction;
        public Vector2i spin;

        public RoomAimChangedEvent(Vector2i direction, Vector2i spin)
        {
            this.direction = direction;
            this.spin = spin;
        }
    }
}
