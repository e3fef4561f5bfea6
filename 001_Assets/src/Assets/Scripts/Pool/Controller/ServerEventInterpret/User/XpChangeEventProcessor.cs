/*
 * Applies a server XP change to the owner model, which can also carry a new level and rank. When
 * XP actually moved, it switches the club FSM to the progress screen and fires a before/after
 * progress event. It then asks the platform for the owner's rank position, reloads minigame
 * definitions when the rank changed, and announces cues and collectibles newly unlocked by the
 * level gain. The constructor's postpone condition depends only on the club FSM's atomic state,
 * never on the event itself.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Net;
using Drarorel.Multiplayer.Products;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.ServerEventProcessors;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Model;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Multiplayer.Content;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.User
{
    internal class XpChangeEventProcessor : SingleEventProcessor<XpChangedServerEvent>
    {
        #region Members

        private ClubFsm fsm;

        #endregion

        public XpChangeEventProcessor(ClubFsm fsm)
        {
            this.fsm = fsm;
            // The lambda ignores its event argument, so every XP event gets the same answer while
            // the FSM reports an atomic state.
            this.postponeCondition = @event => fsm.IsAtomicStateActive();
        }

        public override int Priority()
        {
            return 50;
        }

        public override void ProcessEvent(XpChangedServerEvent e)
        {
            // The snapshots must be taken before the model is changed, so that
            // PlayerProgressedEvent and CheckNewItems can compare old values with new ones.
            long initXp = Pool.Model.Owner.Experience;
            int initLevel = Pool.Model.Owner.Level;
            short initRank = Pool.Model.Owner.Rank;

            Pool.Model.Owner.AddExperience(e.Data.XPDelta, false);

            // Zero in the payload means "unchanged" for level and rank. For example, Rank 0 keeps
            // the current rank and also skips the minigame reload below.
            if (e.Data.Level != 0)
                Pool.Model.Owner.Level = e.Data.Level;
            if (e.Data.Rank != 0)
                Pool.Model.Owner.Rank = e.Data.Rank;

            // A level or rank change with XPDelta 0 updates the model but opens no progress screen
            // and fires no progress event. The state change happens before the event fires.
            if (e.Data.XPDelta != 0)
            {
                fsm.ChangeState(ClubMenuState.PlayerProgress);
                Pool.Observer.FireEvent(new PlayerProgressedEvent(initXp, Pool.Model.Owner.Experience, e.Data.RewardCoins, e.Data.RewardCash, initLevel, Pool.Model.Owner.Level, initRank, Pool.Model.Owner.Rank));
            }

            // The rank position is requested on every XP event, including those with zero delta.
            Pool.Service.Platform.GameMsgProvider.GetPlayersRankPosition();

            // Refresh minigames as players rank influences available tables and such...
            if (e.Data.Rank != 0)
            {
                // The request returns at once, and the new definitions arrive later in
                // HandleMinigamesObtained.
                var contentService = Drarorel.Runtime.ServiceProvider.Get<Drarorel.Multiplayer.Content.IContentService>();
                contentService.GetMinigames(HandleMinigamesObtained);
            }

            // This receives the level after the update. Going from 4 to 6 makes level 5 and level
            // 6 items eligible, while an unchanged level gives an empty range and dispatches
            // nothing.
            CheckNewItems(initLevel, Pool.Model.Owner.Level);
        }

        /// <summary>
        /// Collects enabled cues and collectibles whose level lies in (oldLevel, newLevel] and that
        /// are not yet in the inventory. Each list is capped at four, and one control event is
        /// dispatched per non-empty list.
        /// </summary>
        private void CheckNewItems(int oldLevel, int newLevel)
        {
            // Cues
            ReadOnlyCollection<Cue> allCues = Pool.Defs.Cues.GetAllItems();
            // Ascending level order makes the front-trimming below drop the lowest-level cues
            // first.
            allCues.Sort((a, b) => a.Level.CompareTo(b.Level));

            ReadOnlyCollection<Collectible> allCollectibles = Pool.Defs.Collectibles.GetAllItems();
            allCollectibles.Sort((a, b) => a.Level.CompareTo(b.Level));

            List<Cue> unlockedCues = new List<Cue>();
            List<Collectible> unlockedCollectibles = new List<Collectible>();

            foreach (var newCue in allCues)
            {
                bool cueAlreadyInInv = Pool.Model.Inv.GetCollectible(newCue.ID) != null;
                if (newCue.Level > oldLevel && newCue.Level <= newLevel && !cueAlreadyInInv && newCue.Enabled)
                {
                    unlockedCues.Add(newCue);
                }
            }

            foreach (var newCollectible in Pool.Defs.Collectibles.GetAllItems())
            {         
                bool alreadyInInv= Pool.Model.Inv.GetCollectible(newCollectible.ID) != null;
                if (newCollectible.Level > oldLevel && newCollectible.Level <= newLevel && !alreadyInInv && newCollectible.Enabled)
                {
                    unlockedCollectibles.Add(newCollectible);
                }
            }

            // Show max of 4
            if (unlockedCues.Count > 4)
                unlockedCues.RemoveRange(0, unlockedCues.Count - 4);
            // RemoveRange(0, Count - 4) keeps the last four added. Six unlocked cues lose the two
            // lowest-level ones. Collectibles are trimmed by the order the second loop added them.
            if (unlockedCollectibles.Count > 4)
                unlockedCollectibles.RemoveRange(0, unlockedCollectibles.Count - 4);

            if (unlockedCues.Count > 0)
                Pool.Controller.EventRouter.DispatchEvent(new UnlockedCuesCtrlEvent(unlockedCues));
            if (unlockedCollectibles.Count > 0)
                Pool.Controller.EventRouter.DispatchEvent(new UnlockedCollectiblesCtrlEvent(unlockedCollectibles));
        }

        /// <summary>
        /// On error the existing minigame definitions stay as they are. On success the whole set is
        /// cleared and rebuilt from the result.
        /// </summary>
        private void HandleMinigamesObtained(CompletionArgs<Collection<Minigame>> respond)
        {
            if (!respond.HasError)
            {
                Pool.Defs.Minigames.Reset();
                respond.Result.ForEach(minigame =>
                {
                    Pool.Defs.Minigames.AddMinigame(minigame);
                });
            }
        }
    }
}
