/*
 * Shows a new invite during pre-match with the PreMatch dialog behaviour. When the event type is
 * Invited and the player is in either PvP lobby state, it also leaves the lobby on the platform.
 * It then dispatches a LobbyLeftCtrlEvent through the controller's event router.
 */
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class PreMatchNewInviteEventProcessor : NewInviteEventProcessor
    {
        PreMatchFsm preMatchFsm;

        public PreMatchNewInviteEventProcessor(
            PreMatchFsm preMatchFsm,
            FriendDialogsController friendDialogController)
            : base(friendDialogController)
        {
            this.preMatchFsm = preMatchFsm;
        }

        public override void ProcessEvent(NewInviteServerEvent e)
        {
            base.ProcessEvent(e);

            // Other invite types only show the dialog, and outside the two lobby states nothing is
            // left.
            if (e.Type == FriendInviteMessageType.Invited)
            {
                if (preMatchFsm.State == PreMatchState.LobbyPvPEntered || preMatchFsm.State == PreMatchState.LobbyPvPEnteredCanExit)
                {
                    Pool.Service.Platform.GameMsgProvider.LeaveLobby();
                    // The event is dispatched after the platform LeaveLobby call, so controller
                    // handling follows the platform request.
                    Pool.Controller.EventRouter.DispatchEvent(new LobbyLeftCtrlEvent());
                }
            }
        }

        protected override DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour GetDialogsBehaviour()
        {
            return DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour.PreMatch;
        }
    }
}
