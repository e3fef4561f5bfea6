/*
 * Holds the daily challenge pop-up's scene references, which DailyChallengePopUpMediator reads and
 * toggles. The mediator parents task and day entries under TasksGroup and DaysGroup, switches
 * between the today and tomorrow reward groups, and fires the "ChallengeCompleted" trigger on
 * Animator.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp
{
    class DailyChallengePopUpView : Assets.Scripts.Common.View.Mediators.View
    {
        [SerializeField]
        public Button BackButton;

        [SerializeField]
        public GameObject TasksGroup;
        [SerializeField]
        public GameObject DaysGroup;
        [SerializeField]
        public GameObject FinishedGroup;

        [SerializeField]
        public Animator Animator;

        /// <summary>
        /// Its "timer" token is refreshed by the mediator every tenth frame.
        /// </summary>
        [SerializeField]
        public LocalizableText EndsInText;

        [SerializeField]
        public Text Timer;

        [SerializeField]
        public GameObject RewardTodayGroup;
        /// <summary>
        /// Indexed by the current day, so there must be one entry per day that can be current.
        /// </summary>
        [SerializeField]
        public List<GameObject> RewardTodayIcons;
        [SerializeField]
        public Text RewardTodayCoinsText;
        [SerializeField]
        public Text RewardTodayStarText;

        [SerializeField]
        public GameObject RewardTomorrowGroup;
        /// <summary>
        /// Indexed by the next day modulo this list's count.
        /// </summary>
        [SerializeField]
        public List<GameObject> RewardTomorrowIcons;
        [SerializeField]
        public Text RewardTomorrowCoinsText;
        [SerializeField]
        public Text RewardTomorrowStarText;
    }
}
