/*
 * When a tutorial step fails, switches the tutorial state machine from a playback state to its
 * skip counterpart. ShotPlayback goes to ShotSkip and Shot2Playback goes to Shot2Skip. Any other
 * state is left unchanged.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial
{
    using Events;
    using Events.Tutorial;

    internal class FailedTutorialStepEventProcessor: SingleEventProcessor<FailedTutorialStepCtrlEvent>
    {
        private TutorialFsm tutorialFsm;

        public FailedTutorialStepEventProcessor(TutorialFsm tutorialFsm,
            Func<AbstractControllerEvent, bool> postponeCondition)
        {
            this.tutorialFsm = tutorialFsm;
            // The postpone condition is kept in an inherited field rather than in a member of this
            // class.
            this.postponeCondition = postponeCondition;
        }

        public override void ProcessEvent(FailedTutorialStepCtrlEvent e)
        {
            if(tutorialFsm.State == TutorialState.ShotPlayback)
                tutorialFsm.ChangeState(TutorialState.ShotSkip);
            if (tutorialFsm.State == TutorialState.Shot2Playback)
                tutorialFsm.ChangeState(TutorialState.Shot2Skip);
        }
    }
}
