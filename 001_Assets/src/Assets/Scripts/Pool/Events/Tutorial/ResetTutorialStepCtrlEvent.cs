using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Tutorial
{
    /// <summary>
    ///     Dispatched when tutorial step must be reseted
    /// </summary>
    internal class ResetTutorialStepCtrlEvent : AbstractControllerEvent
    {
        /// <summary>
        /// Names the tutorial steps that can be reset.
        /// </summary>
        public enum TutorialStep
        {
            Shot,
            Shot2
        }

        public TutorialStep Step;

        public ResetTutorialStepCtrlEvent(TutorialStep step)
        {
            Step = step;
        }
    }
}
