/*
 * Shared base for new friend invite handling. Processing passes the event to the friend dialogs
 * controller together with the behaviour the subclass returns. The club, pre-match and match
 * variants therefore differ only in that behaviour, their postpone conditions and any steps they
 * add after the base call.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Utils;
using Drarorel.Runtime;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    abstract class NewInviteEventProcessor : SingleEventProcessor<NewInviteServerEvent>
    {
        protected FriendDialogsController controller;

        /// <summary>
        /// Called on every ProcessEvent, and selects how the friend dialog is shown for the current
        /// app context.
        /// </summary>
        protected abstract DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour GetDialogsBehaviour();

        public NewInviteEventProcessor(FriendDialogsController controller)
        {
            this.controller = controller;
        }

        public override void ProcessEvent(NewInviteServerEvent e)
        {
            controller.ShowFriendDialog(e, GetDialogsBehaviour());
        }
    }
}
