/*
 * In the club, shows a cancelled friend invite through the friend dialogs controller. It uses the
 * Match dialog behaviour, as the base cancelled-invite processor does, although this class does
 * not derive from it.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class ClubCanceledInviteEventProcessor : SingleEventProcessor<InviteCanceledServerEvent>
    {
        ClubFsm clubFsm;
        FriendDialogsController controller;

        public ClubCanceledInviteEventProcessor(
            ClubFsm clubFsm,
            FriendDialogsController controller)
        {
            this.clubFsm = clubFsm;
            this.controller = controller;

            // Waits while the club FSM reports an atomic state or while the friends controller
            // says invites cannot be received; both must clear before the dialog is shown. The
            // club new-invite processor uses the same condition, so an invite and its cancellation
            // are held under the same rules.
            postponeCondition = @event =>
            {
                return clubFsm.IsAtomicStateActive()
                    || !Pool.Controller.Friends.CanReceiveInvites;
            };
        }
        public override void ProcessEvent(InviteCanceledServerEvent e)
        {
            controller.ShowFriendDialog(e, DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour.Match);
        }
    }
}
