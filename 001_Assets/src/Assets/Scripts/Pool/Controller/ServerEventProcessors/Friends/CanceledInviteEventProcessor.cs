/*
 * Reacts to a cancelled friend invite by handing the event to the friend dialogs controller with
 * the Match dialog behaviour. It sets no postpone condition of its own. Subclasses add a
 * condition, as the match variant does, or extra steps after the dialog, as the pre-match variant
 * does.
 */
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class CanceledInviteEventProcessor : SingleEventProcessor<InviteCanceledServerEvent>
    {
        FriendDialogsController controller;

        public CanceledInviteEventProcessor(
            FriendDialogsController controller)
        {
            this.controller = controller;
        }
        public override void ProcessEvent(InviteCanceledServerEvent e)
        {
            controller.ShowFriendDialog(e, DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour.Match);
        }
    }
}
