/*
 * Sub-state machine for the after-match states. It starts in Result with no defined transitions or
 * transition checks, and ChangeState switches state directly using the Dummy impulse.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState
{
    public class AfterMatchFsm : SubFsm<AfterMatchState, AfterMatchStateImpulse>
    {
        public AfterMatchFsm(AfterMatchState initialState = AfterMatchState.Result) : base(initialState)
        {
            doCheckStateTransition = false;
        }

        protected override void DefineTransitions(){}

        public void ChangeState(AfterMatchState newState)
        {
            ChangeState(newState, AfterMatchStateImpulse.Dummy);
        }
    }
}
