/*
 * Despite the Ctrl suffix, this type derives from the same server invite event base as the other
 * three.
 */
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Events.Friends
{
    class PostponedInviteCtrlEvent : FriendInviteServerEvent
    {
        public PostponedInviteCtrlEvent(FriendInviteMessageType type, FriendServiceArguments args) : base(type, args)
        {
        }
    }
}
