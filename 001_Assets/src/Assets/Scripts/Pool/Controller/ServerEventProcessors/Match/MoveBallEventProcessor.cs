/*
 * Applies a server-sent cue ball move: the physics cue ball is placed, the first match ball gets
 * the same coordinates and a RoomMoveBallEvent announces the position. No postpone condition is
 * set.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Drarorel.Multiplayer.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    internal class MoveBallEventProcessor : AbstractRoomEventProcessor<MoveBallServerEvent>
    {
        public MoveBallEventProcessor()
        {
            this.postponeCondition = null;
        }

        protected override void ProcessRoomEvent(MoveBallServerEvent e)
        {
            Pool.Model.Physics.PlaceCueBall(e.Data.Position);
            Pool.Model.Match.Balls[0].Set(e.Data.Position.X, e.Data.Position.Y);
            Pool.Observer.FireEvent(new RoomMoveBallEvent(e.Data.Position.X, e.Data.Position.Y));
        }
    }
}
