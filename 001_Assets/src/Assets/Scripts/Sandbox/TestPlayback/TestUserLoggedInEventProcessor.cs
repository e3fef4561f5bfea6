/*
 * Login processor whose only change from its base is the state it switches to: a new
 * TestPlaybackStateCtrl, which builds its fake match on construction.
 */
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.LoadingApp;
using Assets.Scripts.Pool.Controller.AppFsm.TestPlaybackState;

namespace Assets.Scripts.Sandbox.TestPlayback
{
    class TestUserLoggedInEventProcessor : InitialUserLoggedInEventProcessor
    {
        public TestUserLoggedInEventProcessor(Fsm fsm)
            : base(fsm)
        { }

        protected override void ChangeState()
        {
            fsm.SwitchState(new TestPlaybackStateCtrl());
        }
    }
}
