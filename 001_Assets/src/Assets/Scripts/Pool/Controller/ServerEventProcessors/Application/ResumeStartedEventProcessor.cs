/*
 * Tells the sync controller to wait for a resume when a resume-started event arrives. It passes no
 * event data on and reports priority 100, equal to Critical.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Application
{
    class ResumeStartedEventProcessor : SingleEventProcessor<ResumeStartedCtrlEvent>
    {
        private SyncController syncController;

        public ResumeStartedEventProcessor(SyncController syncController)
        {
            this.syncController = syncController;
        }

        public override void ProcessEvent(ResumeStartedCtrlEvent e)
        {
            syncController.WaitForResume();
        }

        public override int Priority()
        {
            return 100;
        }
    }
}
