/*
 * Shows a new friend invite received in the club, using the Club dialog behaviour through the
 * shared new-invite base.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class ClubInviteEventProcessor : NewInviteEventProcessor
    {
        ClubFsm clubFsm;

        public ClubInviteEventProcessor(
            ClubFsm clubFsm,
            FriendDialogsController controller)
            : base(controller)
        {
            this.clubFsm = clubFsm;

            // The invite is held while the club FSM is in an atomic state or while the friends
            // controller reports that invites cannot be received.
            postponeCondition = @event =>
            {
                return clubFsm.IsAtomicStateActive()
                    || !Pool.Controller.Friends.CanReceiveInvites;
            };
        }

        protected override DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour GetDialogsBehaviour()
        {
            return DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour.Club;
        }
    }
}
