/*
 * Holds the inspector-assigned buttons, texts, animators and icon lists of the left side bar.
 * LeftBarMediator reads them to wire clicks and to show cue wear, sales, star count and daily
 * challenge state.
 */
using System.Collections.Generic;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Common.View.Mediators;

namespace Assets.Scripts.Pool.View.GUIs.LeftBar
{
    public class LeftBarView : Common.View.Mediators.View
    {
        public Button CuesButton;
        public Button ShopButton;
        public Button CollectiblesButton;
        public Button MinigamesButton;
        public Button ChallengeButton;
        public Text NextChallenge;
        public GameObject ChallengeCompleted;
        /// <summary>
        /// Indexed by cue wear stage, 0 to 3.
        /// </summary>
        public GameObject[] CueButtonStages;
        public Text CuesCountText;
        public GameObject CuesCountFrame;
        public Animator ChallengeNotificationAnimator;
        public List<GameObject> ChallengeTaskIcons;
        public LocalizableText ChallengeTaskText;
        public Animator ChallengeHintAnimator;
        public LocalizableText ChallengeHintText;
    }
}
