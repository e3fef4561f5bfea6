/*
 * Holds the scene references the cue repair pop-up mediator drives: the cue panel and the pop-up's
 * showing animator.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.View.Cue;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.CueRepairAftermatchPopUpMediator
{
    public class CueRepairAftermatchPopUpView : Assets.Scripts.Common.View.Mediators.View
    {
        public CuePanelView CuePanel;
        public Animator ShowingAnimator;
    }
}
