/*
 * Adapts the base match GUI for the tutorial. After the base setup, it hides the move-timer slider
 * and time text on both portraits. It also hides the game buttons, the aim ball and the normal
 * opponent portrait, and shows a separate tutorial opponent portrait in their place.
 */
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.UI;
using UnityEngine;

namespace Assets.Scripts.Pool.View.GUIs.MatchGui
{
    class TutorialMatchGUIMediator : BaseMatchGUIMediator
    {
        private GameObject tutorialPortrait;

        protected override void OnInit()
        {
            // Base setup runs first because the portraits, guiGameButtons and AimBall used below
            // come from it.
            base.OnInit();
            tutorialPortrait = this.GetChildGameObject("OpponentPortraitTutorial");

            ownerPortrait.SetActive(true);
            this.GetChildGameObject(ownerPortrait.gameObject, "SliderTime").SetActive(false);
            this.GetChildGameObject(ownerPortrait.gameObject, "TextimeGroup").SetActive(false);

            this.GetChildGameObject(opponentPortrait.gameObject, "SliderTime").SetActive(false);
            this.GetChildGameObject(opponentPortrait.gameObject, "TextimeGroup").SetActive(false);

            this.guiGameButtons.gameObject.SetActive(false);
            this.AimBall.gameObject.SetActive(false);
            this.opponentPortrait.gameObject.SetActive(false);
            tutorialPortrait.SetActive(true);
        }

    }
}
