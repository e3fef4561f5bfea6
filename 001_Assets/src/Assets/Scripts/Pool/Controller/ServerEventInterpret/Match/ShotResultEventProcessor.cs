/*
 * Applies a server shot result to the local match model and turns it into notifications, sounds
 * and state changes. ProcessRoomEvent counts the shot, fires ShotResultEvent and then runs a fixed
 * sequence: ball-type assignment, ball and score updates, XP notifications for the owner's skill
 * shots, sounds, turn switching, a physics comparison that may revert local physics, analytics,
 * the move of the match FSM to TurnEnded, and finally foul handling. Notifications and deferred
 * sound playback are not shown here. They are pushed onto the two queues supplied by the
 * constructor, which are shared with whatever created this processor.
 */
using System.Collections.Generic;
using System;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.Events.AI;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Physics;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rules;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Client.Definitions;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.Match
{
    using ShotResultState = Drarorel.Multiplayer.Rules.ShotResultState;
    using ShotResultStatus = Drarorel.Multiplayer.Rules.ShotResultStatus;
    using MatchState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState.MatchState;
    public class ShotResultEventProcessor : AbstractRoomEventProcessor<ShotResultServerEvent>
    {
        /// <summary>
        /// Match state machine, moved to TurnEnded for every shot result.
        /// </summary>
        MatchFsm matchFsm;
        /// <summary>
        /// Shared queue that receives owner-on-turn, skill-shot XP and foul notifications; this
        /// class only enqueues.
        /// </summary>
        Queue<PoolNotificationData> notificationQueue;
        /// <summary>
        /// Shared queue of deferred actions; applause and wrong-ball sounds are enqueued here
        /// instead of being played at once.
        /// </summary>
        Queue<Action> actionQueue;
		/// <summary>
		/// Used to revert local physics when the client's physics state differs from the match
		/// model's.
		/// </summary>
		MatchSyncController matchSyncController;

		public ShotResultEventProcessor(MatchFsm matchFsm, Queue<PoolNotificationData> notificationQueue, Queue<Action> actionQueue, 
			MatchSyncController matchSyncController)
        {
            this.matchFsm = matchFsm;
            this.notificationQueue = notificationQueue;
			this.matchSyncController = matchSyncController;
            this.actionQueue = actionQueue;
			this.postponeCondition = null;
        }

        /// <summary>
        /// The order matters. AssignBallTypes runs before UpdateBalls, so a shooter who keeps the
        /// turn and is just given a type has this shot's pocketed balls counted against that new
        /// type. CheckFoul runs last, so any place-ball request is dispatched after the FSM is
        /// already in TurnEnded.
        /// </summary>
        protected override void ProcessRoomEvent(ShotResultServerEvent e)
        {			
            var shotResult = e.Data;

            // Incremented for every result received, including fouls and timeouts.
            Pool.Model.Match.ShotCount++;

            Pool.Observer.FireEvent(new ShotResultEvent(shotResult));

            AssignBallTypes(shotResult);
            UpdateBalls(shotResult);
            GenerateXpNotifiactions(shotResult);
            GenerateSoundEffects(shotResult);
            SwitchPlayer(shotResult);

            CheckRevertOfPhx(shotResult);
            UpdateAnalytics(shotResult);
            UpdateMatchState(shotResult, e);
            CheckFoul(shotResult);
        }

        /// <summary>
        /// Only the next player's type is compared. BallTypeAssignedEvent fires only on a change,
        /// so a repeated identical type produces no event.
        /// </summary>
        private void AssignBallTypes(ShotResultData shotResult)
        {
            var player = Pool.Model.Match.GetPlayerByID(shotResult.NextPlayerID);
            if (shotResult.NextPlayerBallType != player.BallType)
            {
                player.BallType = shotResult.NextPlayerBallType;
                Pool.Observer.FireEvent(new BallTypeAssignedEvent(shotResult.NextPlayerBallType, player));
            }
        }

        /// <summary>
        /// The shooter is looked up by PlayerID, not by whoever is next on turn. Example: the
        /// shooter's type is X and the pocketed list holds two X balls and one Y ball, so
        /// BallsPotted rises by 2. A null PocketedBalls skips both the rail event and the count.
        /// FinalPositions is still read.
        /// </summary>
        private void UpdateBalls(ShotResultData shotResult)
        {
            MatchPlayer pl = Pool.Model.Match.GetPlayerByID(shotResult.PlayerID);
            if (shotResult.PocketedBalls != null)
            {
                var ballsPotted = 0;

                // Fired before the loop below replaces the model's entries for these balls.
                Pool.Observer.FireEvent(new AssignedRailToPocketedBall(shotResult.PocketedBalls.ToList()));

                for (int i = 0; i < shotResult.PocketedBalls.Count; i++)
                {
                    var ball = shotResult.PocketedBalls[i];
                    // The model entry keyed by the ball's ID is replaced by the server's ball
                    // object.
                    Pool.Model.Match.Balls[ball.ID] = ball;

                    var pocketedBall = shotResult.PocketedBalls[i];
                    if (pl.BallType == pocketedBall.Type)
                    {
                        ballsPotted++;
                    }
                }

                pl.BallsPotted += ballsPotted;
            }

            // Overwritten with the server's total, not added to; the long score is narrowed to
            // int.
            pl.Score = (int)shotResult.Score;

            // Entry i of FinalPositions is applied to Balls[i], so the server's ordering must
            // match the model's ball indexing.
            for (int i = 0; i < shotResult.FinalPositions.Count; i++)
            {
                Pool.Model.Match.Balls[i].Set(shotResult.FinalPositions[i].X, shotResult.FinalPositions[i].Y);
            }
        }

        /// <summary>
        /// Switches only when the server's next player differs from the model's on-turn user. The
        /// model decides who comes next on its own. The event then reports the user the model puts
        /// on turn after the switch.
        /// </summary>
        private void SwitchPlayer(ShotResultData shotResult)
        {
            if (shotResult.NextPlayerID != Pool.Model.Match.GetUserOnTurn().UserID)
            {
                Pool.Model.Match.SwitchPlayerOnTurn();

                if (shotResult.NextPlayerID == Pool.Model.Owner.UserID)
                {
                    notificationQueue.Enqueue(new MatchNotificationData
                    {
						NotificationInfoType = MatchNotificationData.InformationType.OwnerOnTurn
                    });
                }

                // Reads the on-turn user after SwitchPlayerOnTurn, so the event carries the new
                // player and that player's ball type.
                Pool.Observer.FireEvent(new PlayerSwitchedEvent(Pool.Model.Match.GetUserOnTurn(), Pool.Model.Match.GetUserOnTurn().BallType));
            }
        }

        /// <summary>
        /// BallInHand is the only state treated as a foul here. The notification carries the result
        /// Status as the foul type, plus whether the owner took the shot.
        /// </summary>
        private bool CheckFoul(ShotResultData shotResult)
        {
            if (shotResult.State == ShotResultState.BallInHand)
            {
                notificationQueue.Enqueue(new FoulMessageNotificationData
                {
                    FoulType = shotResult.Status,
                    IsOwners = shotResult.PlayerID == Pool.Model.Owner.UserID,
                });

                // Only the owner or an AI places the cue ball from this device, so the place-ball
                // request is skipped when a remote human is next.
                if (IsDevicePlayer(shotResult.NextPlayerID))
                {
                    Pool.Controller.EventRouter.DispatchEvent(new PlaceBallRequestCtrlEvent());
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only for the owner's shots. totalXpadded starts at Score minus ScoreDelta, the
        /// score before this shot, and each notification animates from the running total. Example:
        /// Score 500 and ScoreDelta 120, with skill shots (40, boost 10) and (60, boost 10). The
        /// first shot gives FromBoosted 380 and DeltaBoosted 50; the second gives FromBoosted 430
        /// and DeltaBoosted 70, which ends at 500.
        /// </summary>
        private void GenerateXpNotifiactions(ShotResultData shotResult)
        {
            if (shotResult != null && shotResult.PlayerID == Pool.Model.Owner.UserID)
            {
                var skillshots = shotResult.SkillShots;
                long totalXpadded = shotResult.Score - shotResult.ScoreDelta;
                if (skillshots != null)
                {
                    for (int i = 0; i < skillshots.Count; i++)
                    {
                        var skillShot = skillshots[i];
                        var descShot = Pool.Defs.SkillShots.GetItemById(skillShot.SkillShotID);
                        var xpSteps = Pool.Model.Match.GetStage().GetStarXpLevels();
                        var xpData = new MatchXPNotificationData
                        {
                            Text = descShot.Name,
                            StarsPosition = xpSteps,
                            FromBoosted = totalXpadded,
                            FromBase = Pool.Model.Match.GetOwner().ScoreBase,
                            DeltaBase = skillShot.Score,
                            DeltaBoosted = skillShot.Score + skillShot.Boost
                        };

                        notificationQueue.Enqueue(xpData);

                        totalXpadded += skillShot.Score + skillShot.Boost;
                        // ScoreBase grows by the unboosted score only, so the next notification's
                        // FromBase excludes the boosts.
                        Pool.Model.Match.GetOwner().ScoreBase += skillShot.Score;
                    }
                }
            }
        }

        /// <summary>
        /// On OutOfTime no shot was played, so the playback, shot-start and physics timestamps are
        /// all set to now. Otherwise a "shot-confirmed" action is logged with the current turn ID,
        /// the match ID and the stage ID narrowed to byte.
        /// </summary>
        private void UpdateAnalytics(ShotResultData shotResult)
        {
            Pool.Model.MatchAnaliticsData.ShotResultCame = DateTime.Now;

            if (shotResult.Status == ShotResultStatus.OutOfTime)
            {
                Pool.Model.MatchAnaliticsData.PlaybackFinished = DateTime.Now;
                Pool.Model.MatchAnaliticsData.ShotStart = DateTime.Now;
                Pool.Model.MatchAnaliticsData.PhxComputed = DateTime.Now;
            }
            else
                PoolAnalytics.LogGameAction("shot-confirmed", "match", null, null, Pool.Service.Platform.Context.RoomManager.CurrentTurnId, 0L, Pool.Model.Match.MatchID, null, null, (byte)Pool.Model.Match.GetStage().ID);
        }

        private void UpdateMatchState(ShotResultData shotResult, ShotResultServerEvent e)
        {
            // Runs for every result, including fouls; CheckFoul afterwards relies on the FSM
            // already being in TurnEnded.
            matchFsm.ChangeState(MatchState.TurnEnded, MatchImpulse.ShotResultEvent);
            Pool.Observer.FireEvent(new TurnEndedEvent());
        }

        private void CheckRevertOfPhx(ShotResultData shotResult)
        {
            // we do hard physics state reverting after shot result recieved for all balls without any clean up
            if (shotResult.State == ShotResultState.Scratch || shotResult.State == ShotResultState.Down)
            {
                return;
            }

            // The match model's state is what the revert restores. The comparison below uses
            // PhysicsState's != operator.
            var matchPhysicsState = Pool.Model.Match.GetPhysicsState();
            var clientPhysicsState = Pool.Model.Physics.GetCurrentPhysicsState();

            if (matchPhysicsState != clientPhysicsState)
            {
                // Default label, used when ball positions differ. If every position matches, the
                // mismatch lies elsewhere and the label becomes "wrong-state-only". OutOfTime
                // overrides both, so a timeout with matching positions still logs "out-of-time".
                string detail = "wrong-positions";

                if (CheckPositionsOnly(matchPhysicsState, clientPhysicsState))
                    detail = "wrong-state-only";

                if (shotResult.Status == ShotResultStatus.OutOfTime)
                    detail = "out-of-time";

                PoolAnalytics.LogGameAction("phx-revert", "match", null, null, Pool.Service.Platform.Context.RoomManager.CurrentTurnId, 0L, Pool.Model.Match.MatchID, detail, null, (byte)Pool.Model.Match.GetStage().ID);

                Logger.WriteDebug("ShotResultEventProcessor.CheckRevertOfPhx", "Pool.Model.Match physics state: " + matchPhysicsState);
                Logger.WriteDebug("ShotResultEventProcessor.CheckRevertOfPhx", "Pool.Model.Physics physics state: " + clientPhysicsState);

                matchSyncController.RevertPhysicsState();
            }
        }

        /// <summary>
        /// Runs only when the owner took the shot. Each pocketed ball sets switchedSoundPlayed if
        /// it belongs to someone other than the owner, and sets playedUsersBall if it belongs to
        /// the owner.
        /// </summary>
        private void GenerateSoundEffects(ShotResultData shotResult)
        {
            var shooter = Pool.Model.Match.GetPlayerByID(shotResult.PlayerID);
            if (shooter.UserID == Pool.Model.Match.GetOwner().UserID)
            {
                var switchedSoundPlayed = false;
                var playedUsersBall = false;

                if (shotResult.PocketedBalls != null)
                {
                    foreach (var pocketedBall in shotResult.PocketedBalls)
                    {
                        switchedSoundPlayed = switchedSoundPlayed || Pool.Model.Match.GetBallOwner(pocketedBall.ID, shooter) != Pool.Model.Match.GetOwner();
                        playedUsersBall = playedUsersBall || Pool.Model.Match.GetBallOwner(pocketedBall.ID, shooter) == Pool.Model.Match.GetOwner();
                    }
                }

                if (shotResult.SkillShots != null)
                {
                    // Takes the highest level across all skill shots: a score of 40 or more gives
                    // 1, and 100 or more gives 2. Example: scores 30, 45 and 120 give level 2, so
                    // only the massive applause is queued. At most one applause sound is enqueued.
                    var realSoundLevel = 0;
                    foreach (var skillShot in shotResult.SkillShots)
                    {
                        if (skillShot.Score >= 40)
                        {
                            realSoundLevel = Math.Max(realSoundLevel, 1);
                        }

                        if (skillShot.Score >= 100)
                        {
                            realSoundLevel = Math.Max(realSoundLevel, 2);
                        }
                    }

                    if (realSoundLevel == 1)
                    {
                        actionQueue.Enqueue(() => Pool.Sfx.PlaySoundOnCam(SfxType.MatchEnvironment.ApplauseNormal, 1f));
                    }

                    if (realSoundLevel == 2)
                    {
                        actionQueue.Enqueue(() => Pool.Sfx.PlaySoundOnCam(SfxType.MatchEnvironment.ApplauseMassive, 1f));
                    }
                }

                // The wrong-ball sound plays only in 8-ball, and only when every pocketed ball
                // belonged to someone else.
                if (switchedSoundPlayed && !playedUsersBall && Pool.Model.Match.GetStage().Settings.GameType == GameType.Type8Ball)
                {
                    actionQueue.Enqueue(() => Pool.Sfx.PlaySoundOnCam(SfxType.MatchEnvironment.IncorrectBallPocketed, 1f));
                }
            }
        }

        /// <summary>
        /// True for the owner or an AI, the players whose actions originate on this device.
        /// </summary>
        private bool IsDevicePlayer(long userId)
        {
            return Pool.Model.Owner.UserID == userId || Drarorel.Multiplayer.Users.AIPlayer.IsAI(userId);
        }

        /// <summary>
        /// Uses exact coordinate equality. A length mismatch returns false, and true means only
        /// non-position data can differ.
        /// </summary>
        private bool CheckPositionsOnly(PhysicsState a, PhysicsState b)
        {
            if (a.BallStates.Length != b.BallStates.Length)
            {
                return false;
            }

            for (int i = 0; i < a.BallStates.Length; i++)
            {
                if (a.BallStates[i].Position.X != b.BallStates[i].Position.X || a.BallStates[i].Position.Y != b.BallStates[i].Position.Y)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
