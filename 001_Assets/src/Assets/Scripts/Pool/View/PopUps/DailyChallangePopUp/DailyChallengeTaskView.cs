/*
 * Holds scene references for one daily challenge task entry: its possible icons, description,
 * animator and the progress and completed groups that its mediator toggles.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp
{
    class DailyChallengeTaskView : Assets.Scripts.Common.View.Mediators.View
    {
        /// <summary>
        /// Only the entry at the task's position is activated.
        /// </summary>
        [SerializeField]
        public List<GameObject> IconObjects;

        [SerializeField]
        public LocalizableText DescriptionText;

        [SerializeField]
        public Animator Animator;

        [SerializeField]
        public GameObject ProgressGroup;
        [SerializeField]
        public Text ProgressText;
        [SerializeField]
        public GameObject CompletedGroup;
    }
}
