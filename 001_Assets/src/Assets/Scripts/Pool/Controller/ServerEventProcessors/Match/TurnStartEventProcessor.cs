/*
 * Starts a turn from TurnStartServerEvent. It stores the shot duration as the turn's total time
 * and moves the FSM to TurnStartInited. When the owner or an AI opponent is to play, it dispatches
 * a TurnStartConfirmRequestCtrlEvent carrying the turn ID. Last, it passes the event to the sync
 * controller.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class TurnStartEventProcessor : AbstractRoomEventProcessor<TurnStartServerEvent>
    {
        MatchFsm matchFsm;
        MatchSyncController matchSyncController;
        public TurnStartEventProcessor(MatchFsm matchFsm, MatchSyncController matchSyncController)
        {
            this.matchFsm = matchFsm;
            this.matchSyncController = matchSyncController;
            postponeCondition = null;
        }

        protected override void ProcessRoomEvent(TurnStartServerEvent e)
        {
            var data = e.Data;
            Pool.Model.TurnModel.TurnTotalTime = (long)data.ShotDuration;

            matchFsm.ChangeState(MatchState.TurnStartInited, MatchImpulse.TurnStartEvent);
            // For a human opponent's turn no request is made. The FSM waits in TurnStartInited for
            // the server's TurnStartConfirmServerEvent instead.
            if(e.Data.UserID == Pool.Model.Match.GetOwner().UserID || Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Match.GetOpponent().UserID))
            {
                Pool.Controller.EventRouter.DispatchEvent(new TurnStartConfirmRequestCtrlEvent(data.ID));
            }

            matchSyncController.HandleTurnStart(e);
        }
    }
}
