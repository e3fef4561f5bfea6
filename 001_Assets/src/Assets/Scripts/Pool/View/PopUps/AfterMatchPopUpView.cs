/*
 * Holds the scene references and timing settings that the after-match mediator reads: animators,
 * buttons, result groups, star objects, minigame and repair widgets. The animation fields are in
 * seconds and can be tuned in the Inspector.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.View.Cue;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps
{
    public class AfterMatchPopUpView : Assets.Scripts.Common.View.Mediators.View
    {
        public Animator ShowingAnimator;

        [Header("Buttons")] public Button ButtonRematch;
        public Button ButtonExit;
        public Button ButtonReward;
        public Button ButtonRepair;

        [Header("Rematch")] public GameObject BubbleOpponent;
        public LocalizableText BubbleOpponentText;

        [Header("Match Result")] public GameObject WonGroup;
        public GameObject LoseGroup;

        public GameObject StarsGroup;
        public GameObject EnoughStars;
        public GameObject NotEnoughStars;
        public Text MissingStarsAmount;
        public GameObject StarTransfers;

        public LocalizableText ReasonText;

        public Text TextMoney;
        public Image ImageMoney;
        /// <summary>
        /// The mediator indexes entries 0 to 2 here and in TransferedStars, so both need three
        /// entries.
        /// </summary>
        public List<GameObject> Stars;
        public List<GameObject> TransferedStars;

        [Header("Minigame Button")] public GameObject MinigameWarning;
        public Animator MinigameSpinAnimator;
        public Text MinigameStarsText;

        public GameObject[] MinigameParticles;

        [Header("Repair Button")] public GameObject RepairGroup;
        public CuePanelView RepairCuePanel;

        [Header("Animations")] public float StartMoneyTransferSec = 2;
        public float StartStarsAnimationSec = 2;
        public float StarsShowingAnimationDurationSec = 2;
        /// <summary>
        /// Per-star duration; the counter animation multiplies it by the number of stars earned.
        /// </summary>
        public float StarTransferAnimationDurationSec = 1.2f;
        /// <summary>
        /// Delay before each star's sound, indexed by star; keep one entry per possible star.
        /// </summary>
        public float[] StarsHitOffsetSec = {.83f, 1.33f, 1.83f};
    }
}
