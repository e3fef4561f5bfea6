/*
 * Holds the containers and localized texts of one rank panel, assigned in the inspector and filled
 * by RankPanelMediator.SetRank.
 */
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.BenefitsPopUp
{
    internal class RankPanelView : global::Assets.Scripts.Common.View.Mediators.View
    {
        [Header("Containers")]
        public GameObject BadgeRankContainer;
        /// <summary>
        /// Exactly one of these two groups is active, chosen by whether the rank ID is 1.
        /// </summary>
        public GameObject FirstRankGroup;
        public GameObject OthersRanksGroup;
        public GameObject MyRankGroup;

        [Header("Other Ranks Texts")]
        public GameObject OneNewTableText;
        public GameObject TwoNewTableText;

        public LocalizableText TextCoins;
        public LocalizableText TextCash;
        public LocalizableText TextRewards;
        public LocalizableText TextFreeCoins;
        public LocalizableText TextRankName;

    }
}
