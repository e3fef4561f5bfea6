/*
 * Sends this device's turn-start confirmation for a TurnStartConfirmRequestCtrlEvent.
 * TurnStartEventProcessor dispatches that event when the owner or an AI opponent is to play. The
 * postpone condition is true while a shot animation plays, a sync runs or the FSM is outside
 * TurnStartInited. ProcessEvent then sends the confirmation with the turn ID and moves the FSM to
 * PlayerTurnStarted, or to OpponentTurnStarted against an AI. It also dispatches
 * NewTurnStartedCtrlEvent and notifies the sync controller.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Users;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class TurnStartConfirmRequestEventProcessor : SingleEventProcessor<TurnStartConfirmRequestCtrlEvent>
    {
        MatchFsm matchFsm;
        MatchSyncController matchSyncController;

        public TurnStartConfirmRequestEventProcessor(MatchFsm matchFsm, MatchSyncController matchSyncController)
        {
            this.matchFsm = matchFsm;
            // The lambda captures the constructor parameters, not the fields, so it works
            // regardless of the field assignment order here.
            postponeCondition = (@event) => (
                Pool.Model.IsShotAnimPlaying ||
                matchSyncController.IsSyncInProgress ||
                matchFsm.State != MatchState.TurnStartInited);
            this.matchSyncController = matchSyncController;
        }

        public override void ProcessEvent(TurnStartConfirmRequestCtrlEvent e)
        {
            // Repeats the third postpone test, so the method does nothing outside TurnStartInited.
            if(matchFsm.State != MatchState.TurnStartInited)
            {
                return;
            }

            Pool.Service.Platform.Context.RoomManager.SendTurnStartConfirm(new Drarorel.Item32("tsid", e.TurnId));
            Pool.Model.MatchAnaliticsData.TurnStartConfirmed = DateTime.Now;

            //we confirm turn start if it is our turn or ai's.
            if (Pool.Model.Match.GetUserOnTurn().UserID == Pool.Model.Match.GetOwner().UserID)
            {
                matchFsm.ChangeState(MatchState.PlayerTurnStarted, MatchImpulse.TurnStartConfirmEvent);
            }
            else if (Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Match.GetOpponent().UserID))
            {
                matchFsm.ChangeState(MatchState.OpponentTurnStarted, MatchImpulse.TurnStartConfirmEvent);
            }

            Pool.Controller.EventRouter.DispatchEvent(new NewTurnStartedCtrlEvent());
            matchSyncController.HandleTurnStartConfirmRequest();
        }
    }
}
