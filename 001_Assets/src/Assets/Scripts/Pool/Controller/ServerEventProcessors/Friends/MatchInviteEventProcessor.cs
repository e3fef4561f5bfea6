/*
 * Shows a new friend invite during a match with the Match dialog behaviour.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Game;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class MatchInviteEventProcessor : NewInviteEventProcessor
    {        

        public MatchInviteEventProcessor(
            MatchFsm matchFsm, 
            SyncController matchSyncController,
            FriendDialogsController controller)
            : base(controller)
        {
            // The match FSM and the sync controller are captured only by this condition. The
            // invite waits unless the match is in OpponentTurnStarted and no sync is in progress;
            // for example, during any other match state or during a sync the dialog is deferred.
            postponeCondition = @event =>
            {
                return matchFsm.State != MatchState.OpponentTurnStarted || matchSyncController.IsSyncInProgress;
            };
        }

        protected override DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour GetDialogsBehaviour()
        {
            return DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour.Match;
        }
    }
}
