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
    /// <summary>
    /// Handles the server's notice that the opponent shot; acts only while waiting in
    /// OpponentTurnStarted.
    /// </summary>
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

            if(matchFsm.State != MatchState.OpponentTurnStarted)
            {
                return;
            }

            Model.TurnModel.StopTime();
            Observer.FireEvent(new StopPlaybackEvent());
            Model.MatchAnaliticsData.ShotStart = DateTime.Now;

            // Replays the remote shot locally only in FFA stages against a human and outside a
            // sync; against the AI this client already computes the shot itself.
            if (Model.Match.GetStage().Type == StageType.FFA
                && !AIPlayer.IsAI(Model.Opponent.UserID) && !matchSyncController.IsSyncInProgress)
            {
                var psd = Model.Physics.Shoot(data);

                Observer.FireEvent(new RoomAimChangedEvent(data.Direction, new Drarorel.Multiplayer.Maths.Vector2i(data.SpinX, data.SpinY)));
				Observer.FireEvent(new PlayShotEvent(psd));
            }

            Model.MatchAnaliticsData.PhxComputed = DateTime.Now;

            // The state only moves on when the opponent is the AI or actually on turn.
            if (AIPlayer.IsAI(Model.Match.GetOpponent().UserID)
                || Model.Match.GetUserOnTurn().UserID == Model.Match.GetOpponent().UserID)
            {
                matchFsm.ChangeState(MatchState.OpponentShot, MatchImpulse.ShotStartEvent);
            }
        }
    }
}
