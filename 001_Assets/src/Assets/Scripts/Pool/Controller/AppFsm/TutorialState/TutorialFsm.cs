/*
 * Wraps the generic sub-FSM for tutorial steps with an empty transition table and
 * doCheckStateTransition cleared, so steps are set directly.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.TutorialState
{
	public class TutorialFsm : SubFsm<TutorialState, TutorialImpulse>
	{
        public TutorialFsm(TutorialState initialState = TutorialState.ExplainingShot)
			:base(initialState)
		{
            doCheckStateTransition = false;
        }

        protected override void DefineTransitions()
		{
		}

        public void ChangeState(TutorialState newState)
        {
            // Callers here name the target step, so the impulse is always Dummy.
            ChangeState(newState, TutorialImpulse.Dummy);
        }
    }
}
