/*
 * Runs one app state at a time and puts state switches in order through transition phases.
 * SwitchState pre-initialises the new state. When no transition is running, it either starts the
 * new state at once (no current state) or queues it and begins the current state's transition-out;
 * during a transition it only queues. SetTransitionOutFinished destroys the old state and starts
 * the next queued one. SetTransitionInFinished either closes the new state again when more are
 * queued or tells router to EmitAllEvents.
 */
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.ServerEventRouter;

namespace Assets.Scripts.Pool.Controller.AppFsm
{
    public class Fsm
    {
        private readonly EventRouter router;
        private Queue<IAppState> nextStates;
        private IAppState currentState;
        private TransitionType currentTransition;

        public Fsm(EventRouter router)
        {
            this.router = router;
            nextStates = new Queue<IAppState>();
            currentTransition = TransitionType.None;
        }

        public IAppState CurrentState
        {
            get { return currentState; }
        }

        public TransitionType CurrentTransition
        {
            get { return currentTransition; }
        }

        public void SwitchState(IAppState newState)
        {
            // PreInit runs when the switch is requested, even if the state starts much later.
            newState.PreInit(this, router);

            if (currentTransition == TransitionType.None)
            {
                if (currentState == null)
                {
                    StartState(newState);
                    return;
                }
                nextStates.Enqueue(newState);
                CloseCurrentState();
                return;
            }
            // Example: B and C requested during A's transition-in. A then closes and B starts.
            // When B's transition-in finishes, C is still queued, so B closes and C starts.
            nextStates.Enqueue(newState);
        }

        internal void SetTransitionInFinished()
        {
            currentTransition = TransitionType.None;
            if (nextStates.Count > 0)
            {
                CloseCurrentState();
                return;
            }
            // Router events are released only once no further switch is pending.
            router.EmitAllEvents();
        }

        internal void SetTransitionOutFinished()
        {
            currentState.Destroy();
            currentState = null;
            currentTransition = TransitionType.None;
            if (nextStates.Count == 0)
            {
                return;
            }
            IAppState newState = nextStates.Dequeue();
            StartState(newState);
        }

        private void StartState(IAppState state)
        {
            currentState = state;
            currentState.Init();
            // Set before TransitionIn because a state may finish its transition inside that call,
            // as LoadingAppStateCtrl does; setting it afterwards would overwrite the None.
            currentTransition = TransitionType.TransitionIn;
            state.TransitionIn();
        }

        private void CloseCurrentState()
        {
            currentTransition = TransitionType.TransitionOut;
            currentState.TransitionOut();
        }

        public void Destroy()
        {
            // Clearing first means the transition-out ends without starting a successor.
            nextStates.Clear();
            CloseCurrentState();
        }
    }
}
