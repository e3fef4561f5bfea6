/*
 * Closes a match when the server reports its end, in a fixed order. Playback stops if a player
 * left early or took no action, and each player's final status is copied into the match model.
 * Next, an XP notification is queued for a winning owner, the match FSM moves to MatchEnd, an
 * app-rating prompt may be shown and the AI opponent is dropped. The XP and rating steps read
 * values the status step writes, so that step must stay first.
 */
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Users;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.SkillShots;
using Drarorel.Collections;
using Drarorel.DPPE.ai;
#pragma warning disable 183

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    using MatchState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState.MatchState;
    internal class MatchEndEventProcessor : AbstractRoomEventProcessor<MatchEndServerEvent>
    {
        private readonly MatchFsm matchFsm;
        private readonly MatchSyncController syncController;
        private readonly Queue<PoolNotificationData> notificationQueue;

        public MatchEndEventProcessor(MatchFsm matchFsm, MatchSyncController syncController, Queue<PoolNotificationData> notificationQueue)
        {
            this.matchFsm = matchFsm;
            this.notificationQueue = notificationQueue;
            this.syncController = syncController;
            // The condition is true only when no sync is in progress and the FSM is in PlayerTurn
            // or PlayerShotStarted, or in PlayerShot while the shot animation plays.
            postponeCondition =
                @event =>
                !syncController.IsSyncInProgress &&
                    (this.matchFsm.State == MatchState.PlayerTurn || this.matchFsm.State == MatchState.PlayerShotStarted || (this.matchFsm.State == MatchState.PlayerShot && Pool.Model.IsShotAnimPlaying));
        }

        protected override void ProcessRoomEvent(MatchEndServerEvent e)
        {
            var matchEnd = e.Data;
            // Playback is stopped before any model changes.
            if (IsMatchInterupted(matchEnd))
            {
                Pool.Observer.FireEvent(new StopPlaybackEvent());
            }
            UpdatePlayerStatus(matchEnd);
            ProcessMatchOutcome(matchEnd);
            CheckXp(matchEnd);
            UpdateMatchState();
            CheckRateApp();
            this.ResetAIPlayer();
        }

        private void UpdatePlayerStatus(MatchEnd matchEnd)
        {
            // A player with Winner status becomes Match.Winner, and if none has it, Winner keeps
            // its previous value. Every player, winner or not, is then passed to SetPlayerStatus.
            for (int i = 0; i < matchEnd.Players.Count; i++)
            {
                var player = matchEnd.Players[i];
                if (player.Status == MatchPlayerStatus.Winner)
                {
                    Pool.Model.Match.Winner = player;
                }

                SetPlayerStatus(player);
            }
        }

        private void SetPlayerStatus(MatchPlayer player)
        {
            // The owner gets status, stars and score, the opponent only status, and players
            // matching neither ID are ignored.
            if (player.UserID == Pool.Model.Owner.UserID)
            {
                Pool.Model.Match.GetOwner().Status = player.Status;
                Pool.Model.Match.GetOwner().Stars = player.Stars;
                Pool.Model.Match.GetOwner().Score = player.Score;
            }
            else if (player.UserID == Pool.Model.Opponent.UserID)
            {
                Pool.Model.Match.GetOpponent().Status = player.Status;
            }
        }

        
        private void CheckXp(MatchEnd matchEnd)
        {
            // A notification is queued only when the owner is the winner and the server sent a
            // frame-won score whose skill shot is found in the definitions.
            if (Pool.Model.Match.Winner != null && Pool.Model.Match.Winner.UserID == Pool.Model.Owner.UserID && Pool.Model.Match.Winner.FrameWonScore != null)
            {
                SkillShotScore winnerScore = Pool.Model.Match.Winner.FrameWonScore;
                SkillShot skillShot = Pool.Defs.SkillShots.GetItemById(winnerScore.SkillShotID);
                if (skillShot != null)
                {
                    // The owner's Score already includes this frame's award from
                    // UpdatePlayerStatus, so subtracting the award and the boost gives the
                    // starting point. For example, Score 120 with award 20 and boost 5 gives
                    // FromBoosted 95 and DeltaBoosted 25, which ends back at 120.
                    var notificationData = new MatchXPNotificationData()
                    {
                        Text = skillShot.Name,
                        StarsPosition = Pool.Model.Match.GetStage().GetStarXpLevels(),
                        FromBoosted = Assets.Scripts.Utils.MatchExt.GetOwner(Pool.Model.Match).Score - winnerScore.Score - winnerScore.Boost,
                        FromBase = Assets.Scripts.Utils.MatchExt.GetOwner(Pool.Model.Match).ScoreBase,

                        DeltaBase = winnerScore.Score,
                        DeltaBoosted = winnerScore.Score + winnerScore.Boost
                    };
                    // The queue comes from the constructor's caller; this processor only adds to
                    // it.
                    notificationQueue.Enqueue(notificationData);
                }
            }
        }

        private void UpdateMatchState()
        {
            matchFsm.ChangeState(MatchState.MatchEnd, MatchImpulse.MatchEnd);
            Pool.Observer.FireEvent(new MatchEndEvent());
        }


        private void ProcessMatchOutcome(MatchEnd matchEnd)
        {

        }

        private bool IsMatchInterupted(MatchEnd matchEnd)
        {
            bool isMatchInterupted = false;
            // Any single player with LeftEarly or NoAction marks the match as interrupted, and an
            // empty player list returns false.
            for (int i = 0; i < matchEnd.Players.Count; i++)
            {
                var player = matchEnd.Players[i];
                if (player.Status == MatchPlayerStatus.LeftEarly || player.Status == MatchPlayerStatus.NoAction)
                {
                    isMatchInterupted = true;
                }
            }
            return isMatchInterupted;
        }

        private void CheckRateApp()
        {
            // The prompt needs the owner to have won, to want to rate the app and to be at least
            // ten matches past the last prompt. Owners who already saw the rate popup get
            // ShowRateMyAppCtrlEvent; the others get ShowLikeMyAppCtrlEvent.
            if (Pool.Model.Match.IsOwnerWinner() && CanShowRatePopUp())
            {
                if (Pool.Model.Owner.AlreadySeenRateAppPopUp)
                {
                    Pool.Controller.EventRouter.DispatchEvent(new Events.Club.ShowRateMyAppCtrlEvent());
                }
                else
                {
                    Pool.Controller.EventRouter.DispatchEvent(new Events.Club.ShowLikeMyAppCtrlEvent());
                }

                // Storing the current match count restarts the ten-match gap.
                Pool.Model.Owner.RateAppShownAtMatchCount = Pool.Model.Owner.Stats.MatchesPlayed;
            }
        }

        private bool CanShowRatePopUp()
        {
            return ShownPopUpMoreOrEqualMatchesAgo(10)
                && Pool.Model.Owner.WantsToRateApp;
        }

        private bool ShownPopUpMoreOrEqualMatchesAgo(int value)
        {
            // Example: 25 matches played and last shown at 15 gives 10, which meets a value of 10;
            // last shown at 16 gives 9 and fails.
            return Pool.Model.Owner.Stats.MatchesPlayed - Pool.Model.Owner.RateAppShownAtMatchCount >= value;
        }

        private void ResetAIPlayer()
        {
            // This is the AI opponent created by the match-start processor; the AI guide is left
            // in place.
            if (Pool.Controller.AIPlayer != null)
            {
                Pool.Controller.AIPlayer.Destroy();
                Pool.Controller.AIPlayer = null;
            }
        }
    }
}
