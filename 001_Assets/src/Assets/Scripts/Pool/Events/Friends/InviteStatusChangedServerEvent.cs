/*
 * A public invite event type whose behavior is all inherited from its base.
 */
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Events.Friends
{
    public class InviteStatusChangedServerEvent : FriendInviteServerEvent
    {
        /// <summary>
        /// Forwards the type and arguments to the base without checking them.
        /// </summary>
        public InviteStatusChangedServerEvent(FriendInviteMessageType type, FriendServiceArguments args) : base(type, args)
        {
        }
    }
}
