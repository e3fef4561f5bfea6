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
            if (RoomMsgStateManager.CheckMsg(RoomMsgType.MATCH_MOVE_CUE_BALL))
                {
                // The cue ball is placed from the integer position as received; the event gets it
                // divided by the world scale.
                Model.Physics.PlaceCueBall(data.Position);
                // The integer position is stored as well.
                Model.LastCuBallIntPos = data.Position;
				Observer.FireEvent<RoomMoveBallEvent> (new RoomMoveBallEvent((float)data.Position.X / (float)Model.Physics.WorldScale(), (float)data.Position.Y / (float)Model.Physics.WorldScale()));
                }
            OnCompleted(this);
            }

        }
    }
