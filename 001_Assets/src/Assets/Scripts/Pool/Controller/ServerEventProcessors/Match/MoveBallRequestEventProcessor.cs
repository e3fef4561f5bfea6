using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Assets.Scripts.Common.Events;

using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    /// <summary>
    /// Places the cue ball locally and forces the ball views to refresh.
    /// </summary>
    internal class BaseMoveBallRequestEventProcessor : SingleEventProcessor<MoveBallRequestCtrlEvent>
    {
        public BaseMoveBallRequestEventProcessor()
        {

        }

        public override void ProcessEvent(MoveBallRequestCtrlEvent e)
        {
            Model.Physics.PlaceCueBall(e.NewPosition);
            this.Model.Match.Balls[0].Set(e.NewPosition.X, e.NewPosition.Y);
            this.Observer.FireEvent(new BallPositionsForcedEvent());
        }
    }
    internal class MoveBallRequestEventProcessor : BaseMoveBallRequestEventProcessor
    {
        public MoveBallRequestEventProcessor()
        {
            postponeCondition =
                @event =>
                {
                    // Held back while a shot animation plays, so the ball is never moved mid-shot.
                    return this.Model.IsShotAnimPlaying; 
                };
        }

        public override void ProcessEvent(MoveBallRequestCtrlEvent e)
        {
            base.ProcessEvent(e);
            // Temporary moves, such as dragging, are sent as moving; final positions are sent as a
            // move.
            if (e.Temporary)
            {
                Service.Platform.Context.RoomManager.SendMovingBall(e.NewPosition);
            }
            else
            {
                Service.Platform.Context.RoomManager.SendMoveBall(e.NewPosition);
            }
        }
    }
}
