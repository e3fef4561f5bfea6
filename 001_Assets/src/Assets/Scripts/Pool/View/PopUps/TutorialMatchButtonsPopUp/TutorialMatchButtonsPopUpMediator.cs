/*
 * Wires the tutorial's skip and try-again buttons to fire their matching events on the shared
 * observer, and keeps no state of its own.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Tutorial;
using Drarorel.Multiplayer.Content;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.TutorialMatchButtonsPopUp {
    class TutorialMatchButtonsPopUpMediator : BaseMediator {
      protected override void OnInit() {
            base.OnInit();
            AttachButtonListener("SkipButton", () => Pool.Observer.FireEvent(new SkipTutorialButtonPressedEvent()));
            AttachButtonListener("TryAgainButton", () => Pool.Observer.FireEvent(new TryAgainTutorialButtonPressedEvent()));
        }
    }
}
