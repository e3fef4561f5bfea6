/*
 * Holds the active BaseRoomState, starting at RoomEnteredRoomState, and answers whether a message
 * type is in its list; callers advance it by assigning State, which logs each change.
 */
using Drarorel.Diagnostics;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.Room
{
    public class PlatformRoomMsgStateManager
    {
        private BaseRoomState currentState;
        
        public PlatformRoomMsgStateManager()
        {
            State = new RoomEnteredRoomState();
        }
        
        public BaseRoomState State
        {
            get => currentState;
            set
            {
                Logger.WriteDebug("PlatformRoomMsgStateManager.set_State", "Changing state to: " + value);
                currentState = value;
            }
        }

        public bool CheckMsg(short msgType)
        {
            return currentState.CheckMsg(msgType);
        }
    }
}
