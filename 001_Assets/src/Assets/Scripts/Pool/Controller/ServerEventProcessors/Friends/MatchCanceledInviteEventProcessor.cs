/*
 * Used during a match. Its postpone condition returns true for every event, so this condition
 * never lets a cancelled invite through to the inherited dialog call.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class MatchCanceledInviteEventProcessor : CanceledInviteEventProcessor
    {
        public MatchCanceledInviteEventProcessor(
            FriendDialogsController controller)
            : base(controller)
        {
            postponeCondition = @event =>
            {
                return true;
            };
        }
    }
}
