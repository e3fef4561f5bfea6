/*
 * Passes the suspend duration carried by a resume-finished event to the sync controller, the same
 * call the connection status handler makes on reconnect. It reports priority 100, the Critical
 * level.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Application
{
    class ResumeFinishedEventProcessor : SingleEventProcessor<ResumeFinishedCtrlEvent>
    {
        private SyncController syncController;

        public ResumeFinishedEventProcessor(SyncController syncController)
        {
            this.syncController = syncController;
        }

        public override void ProcessEvent(ResumeFinishedCtrlEvent e)
        {
            syncController.OnResumeFinished(e.SuspendDuration);
        }

        public override int Priority()
        {
            return 100;
        }
    }
}
