/*
 * Controls a tutorial speech bubble whose text child is set from a BallSpeech value, and whose
 * visibility is switched through a child named ForHide.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Drarorel.ClientSDK.Localization;
using UnityEngine;

namespace Assets.Scripts.Pool.View.GUIs.Tutorial
{
    class TrainerBallMediator:BaseMediator
    { 
         private LocalizableText ballBubbleText;

         private GameObject forHide;

        protected override void OnInit() {
            base.OnInit();
            ballBubbleText = this.GetComponentFromChildWithName<LocalizableText>("Text");
            forHide = GetChildGameObject("ForHide");
        }

        /// <summary>
        /// Writes a fixed path-like string into the bubble's LocalizableText for each listed value;
        /// any other value leaves the current text unchanged.
        /// </summary>
        public void SetBallSpeech(BallSpeech ballSpeech)
         {
             switch (ballSpeech) {
                case BallSpeech.TutorialGuideB:
                    ballBubbleText.text = "Onboarding/TutorialAGuide";
                    break;
                case BallSpeech.TutorialGuideA:
                    ballBubbleText.text = "Notifications/Match/OnBoarding/TouchAndDrag";
                    break;
             }  
         }

        /// <summary>
        /// Only the ForHide child is toggled, and the base SetEnable is not called.
        /// </summary>
        public override void SetEnable(bool val) {
            forHide.SetActive(val);
        }

        public enum BallSpeech
         {
             TutorialGuideA,
             TutorialGuideB
         }
    }
}
