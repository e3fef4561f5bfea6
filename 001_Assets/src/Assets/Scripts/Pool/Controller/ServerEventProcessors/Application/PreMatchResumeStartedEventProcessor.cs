/*
 * Same handling as ResumeStartedEventProcessor, except that processing is reported as postponed
 * while the pre-match state machine is at HandShakeDone or MatchStarted and no sync is in
 * progress.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Application
{
    class PreMatchResumeStartedEventProcessor : ResumeStartedEventProcessor
    {
        private PreMatchFsm preMatchFsm;

        public PreMatchResumeStartedEventProcessor(PreMatchFsm preMatchFsm, SyncController syncController) : base(syncController)
        {
            this.preMatchFsm = preMatchFsm;
            postponeCondition = (AbstractControllerEvent @event) => {
                return (preMatchFsm.State == PreMatchState.HandShakeDone || preMatchFsm.State == PreMatchState.MatchStarted) && !syncController.IsSyncInProgress;
            };
        }
    }
}
