/*
 * Same handling as ConnectionStatusChangedEventProcessor, but the event is reported as postponed
 * while the match state machine is in Playing and no sync is in progress.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Drarorel.Net;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Application
{
    class MatchConnectionStatusChangedEventProcessor : ConnectionStatusChangedEventProcessor
    {
        MatchFsm matchFsm;

        public MatchConnectionStatusChangedEventProcessor(MatchFsm matchFsm, SyncController syncController) : base(syncController)
        {
            this.matchFsm = matchFsm;
            postponeCondition = (AbstractControllerEvent @event) => {
                return matchFsm.State == MatchState.Playing && !syncController.IsSyncInProgress;
            };
        }
    }
}
