/*
 * Reacts to a ShotStartServerEvent for the opponent. The event is ignored unless the FSM is in
 * OpponentTurnStarted. Otherwise it stops the turn timer and current playback and records
 * analytics. In FFA stages against a human opponent, with no sync running, the shot is simulated
 * locally from the start data and played back with the opponent's aim and spin. The FSM then moves
 * to OpponentShot if the opponent is an AI or is on turn.
 */
using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Users;
using System;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class ShotStartEventProcessor : AbstractRoomEventProcessor<ShotStartServerEvent>
    {
        MatchFsm matchFsm;
        MatchSyncController matchSyncController;

        public ShotStartEventProcessor(MatchFsm matchFsm, MatchSyncController matchSyncController)
        {
            this.matchFsm = matchFsm;
            this.matchSyncController = matchSyncController;
            postponeCondition = null;
        }

        protected override void ProcessRoomEvent(ShotStartServerEvent e)
        {
            var data = e.Data;

            // An event arriving in any other state, such as during the owner's turn, does nothing
            // at all, including no timer stop.
            if(matchFsm.State != MatchState.OpponentTurnStarted)
            {
                return;
            }

            Pool.Model.TurnModel.StopTime();
            Pool.Observer.FireEvent(new StopPlaybackEvent());
            Pool.Model.MatchAnaliticsData.ShotStart = DateTime.Now;

            if (Pool.Model.Match.GetStage().Type == StageType.FFA
                && !Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Opponent.UserID) && !matchSyncController.IsSyncInProgress)
            {
                var shotData = Pool.Model.Physics.Shoot(data);

                Pool.Observer.FireEvent(new RoomAimChangedEvent(data.Direction, new Drarorel.Multiplayer.Maths.Vector2i(data.SpinX, data.SpinY)));
				Pool.Observer.FireEvent(new PlayShotEvent(shotData));
            }

            Pool.Model.MatchAnaliticsData.PhxComputed = DateTime.Now;

            // If neither condition holds, the timer is already stopped but the FSM stays in
            // OpponentTurnStarted.
            if (Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Match.GetOpponent().UserID)
                || Pool.Model.Match.GetUserOnTurn().UserID == Pool.Model.Match.GetOpponent().UserID)
            {
                matchFsm.ChangeState(MatchState.OpponentShot, MatchImpulse.ShotStartEvent);
            }
        }
    }
}
