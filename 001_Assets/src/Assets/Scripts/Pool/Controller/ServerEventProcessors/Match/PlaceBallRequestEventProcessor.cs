/*
 * Handles a request to place the cue ball and is postponed unless the match FSM is in PlayerTurn
 * or OpponentTurnStarted with no sync in progress. On the owner's turn, a PlaceCueBallEvent fires.
 * When the user on turn is an AI, the AI player picks a position and the move is routed as a final
 * MoveBallRequestCtrlEvent. On any other turn nothing happens.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    internal class PlaceBallRequestEventProcessor : SingleEventProcessor<PlaceBallRequestCtrlEvent>
    {
        private MatchFsm matchFsm;
        private SyncController matchSyncController;
        public PlaceBallRequestEventProcessor(MatchFsm matchFsm, SyncController matchSyncController)
        {
            this.matchFsm = matchFsm;
            this.matchSyncController = matchSyncController;
            this.postponeCondition =
                @event =>
                {
                    return
                        (this.matchFsm.State != MatchState.PlayerTurn && this.matchFsm.State != MatchState.OpponentTurnStarted) ||
                        this.matchSyncController.IsSyncInProgress;
                };
        }
        public override void ProcessEvent(PlaceBallRequestCtrlEvent e)
        {
			UnityEngine.Debug.Log("PlaceBallRequestEventProcessor ProcessEvent");
            if(Pool.Model.Match.IsOwnerTurn())
            {
                Pool.Observer.FireEvent(new PlaceCueBallEvent());
            }
            else if (Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Match.GetUserOnTurn().UserID))
            {
                // Ball types come from the ball group of the AI user on turn; the AIPlayer used
                // here is the one created at match start for an AI opponent.
                var validBallTypes = BallUtil.GetBallsByType(Pool.Model.Match.GetUserOnTurn().BallType);
                var targetBallId = 0;
                var decentPosition = Pool.Controller.AIPlayer.GetDecentCueBallPosition(validBallTypes, targetBallId, null, GamePhase.Default);

                Pool.Controller.EventRouter.DispatchEvent(new MoveBallRequestCtrlEvent(decentPosition, false));
            }
        }
    }
}
