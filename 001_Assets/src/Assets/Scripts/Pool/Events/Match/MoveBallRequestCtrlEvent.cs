/*
 * Non-persisting controller event that requests a ball move to an integer-vector position. The
 * Temporary flag is false unless the caller passes true.
 */
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Events.Match
{
    public class MoveBallRequestCtrlEvent : NonPersistingControllerEvent
    {
        public Vector2i NewPosition;
        public bool Temporary;

        public MoveBallRequestCtrlEvent(Vector2i newPosition, bool temporary = false)
        {
            this.NewPosition = newPosition;
            this.Temporary = temporary;
        }
    }
}
