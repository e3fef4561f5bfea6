/*
 * Controller event that asks for an invite to a user friend for a given stage. Both values are
 * stored as passed.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Game;

namespace Assets.Scripts.Pool.Events.Friends
{
    class SendInviteRequestCtrlEvent : AbstractControllerEvent
    {
        public UserFriend Friend;
        public Stage Stage;

        public SendInviteRequestCtrlEvent(UserFriend friend, Stage stage)
        {
            Friend = friend;
            Stage = stage;
        }
    }
}
