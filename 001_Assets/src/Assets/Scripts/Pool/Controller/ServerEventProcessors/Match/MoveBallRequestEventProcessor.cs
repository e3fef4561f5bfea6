/*
 * Applies a local cue ball move request. The base places the ball in physics, mirrors it into the
 * first match ball and fires BallPositionsForcedEvent. The match subclass then sends the position
 * to the room and is postponed while a shot animation plays.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Assets.Scripts.Common.Events;

using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    internal class BaseMoveBallRequestEventProcessor : SingleEventProcessor<MoveBallRequestCtrlEvent>
    {
        public BaseMoveBallRequestEventProcessor()
        {

        }

        public override void ProcessEvent(MoveBallRequestCtrlEvent e)
        {
            Pool.Model.Physics.PlaceCueBall(e.NewPosition);
            Pool.Model.Match.Balls[0].Set(e.NewPosition.X, e.NewPosition.Y);
            Pool.Observer.FireEvent(new BallPositionsForcedEvent());
        }
    }
    internal class MoveBallRequestEventProcessor : BaseMoveBallRequestEventProcessor
    {
        public MoveBallRequestEventProcessor()
        {
            postponeCondition =
                @event =>
                {
                    return Pool.Model.IsShotAnimPlaying; 
                };
        }

        public override void ProcessEvent(MoveBallRequestCtrlEvent e)
        {
            base.ProcessEvent(e);
            // Temporary positions go out with SendMovingBall and final ones with SendMoveBall; AI
            // placement from PlaceBallRequestEventProcessor arrives as final.
            if (e.Temporary)
            {
                Pool.Service.Platform.Context.RoomManager.SendMovingBall(e.NewPosition);
            }
            else
            {
                Pool.Service.Platform.Context.RoomManager.SendMoveBall(e.NewPosition);
            }
        }
    }
}
