/*
 * Applies a received cue-ball placement when MATCH_MOVE_CUE_BALL is accepted, keeping the integer
 * position and reporting it in scene units; the command completes either way.
 */
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Drarorel.Multiplayer.Rooms.Messages;
using Assets.Scripts.Pool.Events.Platform.Room;

namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmMoveBallCmd : AbstractContinuousCmd
        {
        private BallMoveData data;

        public PrmMoveBallCmd(BallMoveData data, Identifier roomId) : base(roomId)
            {
            this.data = data;

            }

        protected override void Execute()
            {
            if (Pool.Service.Platform.RoomMsgStateManager.CheckMsg(RoomMsgType.MATCH_MOVE_CUE_BALL))
                {
                Pool.Model.Physics.PlaceCueBall(data.Position);
                Pool.Model.LastCuBallIntPos = data.Position;
				// Dividing by WorldScale converts integer units to scene units: position (500,
				// 250) with a scale of 100 gives (5, 2.5).
				Pool.Observer.FireEvent<RoomMoveBallEvent> (new RoomMoveBallEvent((float)data.Position.X / (float)Pool.Model.Physics.WorldScale(), (float)data.Position.Y / (float)Pool.Model.Physics.WorldScale()));
                }
            OnCompleted(this);
            }

        }
    }
