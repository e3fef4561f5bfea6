/*
 * Holds the scene references for the level-up popup, grouped by inspector headers. The mediator
 * reads them to fill texts, move the XP slider, place badges, and show or hide groups and buttons
 * as its sequence advances.
 */
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.LevelUpPopUp
{
    public class LevelUpPopUpView : Assets.Scripts.Common.View.Mediators.View
    {
        [Header("Animations")]
        public Animator MainAnimator;

        public Animator RanksAnimator;

        [Header("RankUp")]
        public GameObject RankUpCaption;

        /// <summary>
        /// Normal rank track; the mediator swaps it for RanksMaxPanel when no next rank exists.
        /// </summary>
        public GameObject RanksPanel;

        public GameObject RanksMaxPanel;

        /// <summary>
        /// Parent for current-rank badges; ActualRankMaxParent is used instead in the max-rank
        /// layout.
        /// </summary>
        public GameObject ActualRankParent;

        public GameObject ActualRankMaxParent;

        public GameObject NextLevelRankParent;

        public GameObject NextRankParent;

        public LocalizableText YourRankText;

        public LocalizableText YourRankMaxText;

        public LocalizableText NextRankText;

        public LocalizableText YourRankCaptionText;

        [Header("LevelUp")]
        public GameObject LevelUpCaption;

        [Header("RewardXp")]
        public GameObject XpRewardGroup;

        public LocalizableText XpText;

        public Slider XpSlider;

        public LocalizableText XpNextLevelText;

        public LocalizableText XpMoreLevelsText;

        [Header("RewardCurrency")]
        public GameObject CurrencyRewardGroup;

        public GameObject CashRewardGroup;

        public GameObject CoinsRewardGroup;

        public Text CashText;

        public Text CoinsText;

        [Header("RewardProducts")]
        public GameObject ProductsRewardGroup;

        [Header("Buttons")]
        public Button PlayButton;

        public Button CheckProductsButton;

        public Button RewardButton;

        public Button BenefitsButton;

        /// <summary>
        /// Benefits button of the max-rank layout; it fires the same event as BenefitsButton.
        /// </summary>
        public Button BenefitsMaxButton;
    }
}
