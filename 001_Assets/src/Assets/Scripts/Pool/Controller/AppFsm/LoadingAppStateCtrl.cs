/*
 * Controls the loading screen state, whose transitions complete at once. TransitionIn shows the
 * screen, reports the transition-in finished at once, and then starts preloading critical assets.
 * TransitionOut hides the screen and reports completion the same way. Init only registers its
 * processors; resume and connection-status events are accepted by IgnoringEventProcessor
 * instances.
 */
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventProcessors;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.LoadingApp;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.View.Screen;

namespace Assets.Scripts.Pool.Controller.AppFsm
{
    class LoadingAppStateCtrl : AbstractStateCtrl<LoadingAppScreen>
    {
        public LoadingAppStateCtrl()
        {
        }

        public override void TransitionIn()
        {
            screen.In();
            // Completing the transition synchronously means the state already counts as in before
            // preloading is requested.
            TransitionInFinished();
            CommonLocator.Assets.PreloadCriticalAssets();
        }
        public override void TransitionOut()
        {
            screen.Out();
            TransitionOutFinished();
        }

        protected override void InitProcessors()
        {
            base.InitProcessors();
            // Only this processor is given fsm, so among those registered here only it has access
            // to the state machine.
            eventProcessors.Add(new InitialUserLoggedInEventProcessor(fsm));
            eventProcessors.Add(new IgnoringEventProcessor<ResumeStartedCtrlEvent>());
            eventProcessors.Add(new IgnoringEventProcessor<ResumeFinishedCtrlEvent>());
            eventProcessors.Add(new IgnoringEventProcessor<ConnectionStatusChangedServerEvent>());
            eventProcessors.Add(new RestartAppRequestEventProcessor());
        }

        public override void Init()
        {
            InitProcessors();
        }
    }
}
