/*
 * Handles TurnStartConfirmServerEvent for the opponent's turn. It acts only in TurnStartInited, so
 * a confirmation after the state has moved on does nothing. Otherwise it records the confirmation
 * time, moves the FSM to OpponentTurnStarted, dispatches NewTurnStartedCtrlEvent and passes the
 * event time to the sync controller.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using System;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class TurnStartConfirmEventProcessor : AbstractRoomEventProcessor<TurnStartConfirmServerEvent>
    {
        MatchFsm matchFsm;
        MatchSyncController matchSyncController;

        public TurnStartConfirmEventProcessor(MatchFsm matchFsm, MatchSyncController matchSyncController)
        {
            this.matchFsm = matchFsm;
            this.matchSyncController = matchSyncController;
            postponeCondition = null;
        }

        protected override void ProcessRoomEvent(TurnStartConfirmServerEvent e)
        {
            if(matchFsm.State != MatchState.TurnStartInited)
            {
                return;
            }

            Pool.Model.MatchAnaliticsData.TurnStartConfirmed = DateTime.Now;

            // The FSM changes before NewTurnStartedCtrlEvent is dispatched, so its handlers see
            // OpponentTurnStarted.
            matchFsm.ChangeState(MatchState.OpponentTurnStarted, MatchImpulse.TurnStartConfirmEvent);
            Pool.Controller.EventRouter.DispatchEvent(new NewTurnStartedCtrlEvent());
            matchSyncController.HandleTurnStartConfirm(e.Time);
        }
    }
}
