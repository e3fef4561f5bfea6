/*
 * Advances the tutorial after a successful step. From the first shot, in playback or skip, it
 * requests a table reset for shot two and moves to explaining it. From the second shot it marks
 * the owner's tutorial complete and moves to the epilog. Other states are ignored.
 */
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;
using Assets.Scripts.Pool.Model;
using System;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial
{
    using Events;
    using Events.Tutorial;

    internal class PassedTutorialStepEventProcessor: SingleEventProcessor<PassedTutorialStepCtrlEvent>
    {
        private TutorialFsm tutorialFsm;

        public PassedTutorialStepEventProcessor(TutorialFsm tutorialFsm,
            Func<AbstractControllerEvent, bool> postponeCondition)
        {
            this.tutorialFsm = tutorialFsm;
            this.postponeCondition = postponeCondition;
        }

        public override void ProcessEvent(PassedTutorialStepCtrlEvent e)
        {
            if(tutorialFsm.State == TutorialState.ShotPlayback || tutorialFsm.State == TutorialState.ShotSkip)
            {
                // The reset for shot two is dispatched before ExplainingShot2 is entered.
                Pool.Controller.EventRouter.DispatchEvent(new ResetTutorialStepCtrlEvent(ResetTutorialStepCtrlEvent.TutorialStep.Shot2));
                tutorialFsm.ChangeState(TutorialState.ExplainingShot2);
            }
            else if(tutorialFsm.State == TutorialState.Shot2Playback || tutorialFsm.State == TutorialState.Shot2Skip)
            {
                // Completion is recorded on the owner model before the epilog state is entered.
                Pool.Model.Owner.SetTutorialComplete();
                tutorialFsm.ChangeState(TutorialState.Epilog);
            }
        }
    }
}
