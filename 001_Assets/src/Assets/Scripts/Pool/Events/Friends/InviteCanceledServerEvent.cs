/*
 * Adds a separate invite event type with no behavior of its own.
 */
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Events.Friends
{
    class InviteCanceledServerEvent : FriendInviteServerEvent
    {
        /// <summary>
        /// Passes both arguments unchanged to the base constructor.
        /// </summary>
        public InviteCanceledServerEvent(FriendInviteMessageType type, FriendServiceArguments args) : base(type, args)
        {
        }
    }
}
