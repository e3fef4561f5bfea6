/*
 * Room state for the local player's turn. It lists six accepted message types: give-up, turn
 * start, shot, ball move, aim, and the reserved leave-room message.
 */
using Drarorel.Multiplayer.Rooms;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room
{
    public class PlayerTurnRoomState : BaseRoomState
    {
        public PlayerTurnRoomState()
        {
        }

        protected override void SetExpectedMsgs()
        {
            expectedMessages = new short[] {
                PoolMessageTypes.MSG_w2s_GIVE_UP,
                PoolMessageTypes.MSG_w2c_TURN_START,
                PoolMessageTypes.MSG_w2s_SHOT,
                PoolMessageTypes.MSG_w2s_MOVE_BALL,
                PoolMessageTypes.MSG_w2s_AIM,
                RoomMessageTypes.Reserved.LEAVE_ROOM
            };

        }
    }
}
