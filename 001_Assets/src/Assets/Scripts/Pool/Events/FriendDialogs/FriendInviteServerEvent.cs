/*
 * Controller event that carries a friend invite message type and its service arguments. The type
 * field tells handlers how to read the arguments, and the constructor sets both.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Events.FriendDialogs
{
    public class FriendInviteServerEvent : AbstractControllerEvent
    {
        public FriendInviteMessageType Type;
        public FriendServiceArguments Args;

        public FriendInviteServerEvent(FriendInviteMessageType type, FriendServiceArguments args)
        {
            Type = type;
            Args = args;
        }

    }
}
