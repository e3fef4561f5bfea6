/*
 * Event carrying the UserFriend whose button was pressed.
 */
using Drarorel.Multiplayer.Friends;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class FriendButtonPressedEvent : AbstractEvent
    {
        public UserFriend Friend;

        public FriendButtonPressedEvent(UserFriend friend)
        {
            Friend = friend;
        }
    }
}
