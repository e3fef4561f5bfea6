/*
 * Loading state for the sandbox that shows the loading screen, starts preloading critical assets
 * and waits for the logged-in event. That event's processor switches to TestPlaybackStateCtrl.
 * Resume and connection-status events are accepted and ignored while this state is active.
 */
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.LoadingApp;
using Assets.Scripts.Pool.View.Screen;
using Assets.Scripts.Pool.Controller.ServerEventProcessors;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Application;

namespace Assets.Scripts.Sandbox.TestPlayback
{
    class TestLoadingStateCtrl : AbstractStateCtrl<LoadingAppScreen>
    {
        public override void TransitionIn()
        {
            screen.In();
            TransitionInFinished();
            // Preloading starts only after the transition has been reported finished.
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
            // Its ChangeState override is what moves the app from loading to the playback sandbox.
            eventProcessors.Add(new TestUserLoggedInEventProcessor(fsm));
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
