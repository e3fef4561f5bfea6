/*
 * Fills a rank panel from a PlayerRank. It picks which group of objects is visible, creates a
 * badge view for the rank and level, and writes the rank's bonus values into localized texts
 * through token "0".
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.View.GUIs.BadgeRank;
using Drarorel.Multiplayer.Content;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.BenefitsPopUp
{
    internal class RankPanelMediator : MediatorWithView<RankPanelView>
    {
        private BadgeRankMediator badgeRankMediator;

        #region Unity events
        protected override void OnInit()
        {
            base.OnInit();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Rank ID 1 shows the first-rank group and any other ID shows the group for other ranks.
        /// The active flag decides whether the own-rank group shows.
        /// </summary>
        public void SetRank(PlayerRank rank, bool active)
        {
            View.TextRankName.text = rank.Name;
            View.FirstRankGroup.SetActive(rank.ID == 1);
            View.OthersRanksGroup.SetActive(rank.ID != 1);
            View.MyRankGroup.SetActive(active);

            // A badge view is created inside the container on each call, and the field keeps the
            // one from the latest call.
            badgeRankMediator = Assets.Scripts.Pool.Pool.UI.CreateView<BadgeRankMediator>(View.BadgeRankContainer);
            badgeRankMediator.SetRank(rank.ID);
            badgeRankMediator.SetLevel(rank.Level);

            View.TextFreeCoins.SetLocalTokenValue("0", rank.IncreaseFreeCoins.ToString());
            View.TextRewards.SetLocalTokenValue("0", rank.IncreaseReward.ToString());
            View.TextCoins.SetLocalTokenValue("0", rank.IncreaseSC.ToString());
            View.TextCash.SetLocalTokenValue("0", rank.IncreaseHC.ToString());

            // An increase of exactly one table shows the single-table text; any other value, zero
            // included, shows the two-table text.
            View.OneNewTableText.SetActive(rank.IncreaseTables == 1);
            View.TwoNewTableText.SetActive(rank.IncreaseTables != 1);
        }
        #endregion               
    }
}
