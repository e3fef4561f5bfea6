/*
 * An internal invite event type that adds no members beyond its constructor.
 */
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Events.Friends {
    class NewInviteServerEvent : FriendInviteServerEvent {
        /// <summary>
        /// Hands both values straight to the base constructor.
        /// </summary>
        public NewInviteServerEvent(FriendInviteMessageType type, FriendServiceArguments args) : base(type, args)
        {
        }
    }
}
