/*
 * Event that pairs a friend invite message type with the user friend it concerns. Handlers can
 * read the type to tell which invite status applies.
 */
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel.Multiplayer.Friends;

namespace Assets.Scripts.Pool.Events.Friends
{
    class InviteStatusChangedEvent : AbstractEvent
    {
        public FriendInviteMessageType InviteMessageType;
        public UserFriend Friend;

        public InviteStatusChangedEvent(FriendInviteMessageType inviteMessageType, UserFriend friend)
        {
            InviteMessageType = inviteMessageType;
            Friend = friend;
        }
    }
}
