/*
 * Holds the back button, rank label and stat widgets of a player profile screen, all assigned in
 * the inspector. ProfileMediator fills them from the user's data when it initializes.
 */
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.GUIs.Profile
{
    public class ProfileView : global::Assets.Scripts.Common.View.Mediators.View
    {
        [Header("Buttons")]
        public Button BackButton;

        [Header("Rank")]
        public LocalizableText RankText;

        [Header("Stats")]
        public Image FlagImage;
        public Text NameText;
        public Text CountryText;
        public LocalizableText GlobalPositionText;
        public LocalizableText ClubValueText;
        /// <summary>
        /// Shows the user's coin winnings; the HC field below shows cash winnings.
        /// </summary>
        public Text LastWinningsTextSC;
        public Text LastWinningsTextHC;
        public LocalizableText WinPercentageText;
    }
}
