/*
 * Same handling as ConnectionStatusChangedEventProcessor, except that processing is reported as
 * postponed while the pre-match state machine is at HandShakeDone and no sync is in progress. In
 * any other state, or during a sync, the event is not postponed.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Drarorel.Net;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Application
{
    class PreMatchConnectionStatusChangedEventProcessor : ConnectionStatusChangedEventProcessor
    {
        PreMatchFsm preMatchFsm;

        public PreMatchConnectionStatusChangedEventProcessor(PreMatchFsm preMatchFsm, SyncController syncController) : base(syncController)
        {
            this.preMatchFsm = preMatchFsm;
            postponeCondition = (AbstractControllerEvent @event) => {
                return preMatchFsm.State == PreMatchState.HandShakeDone && !syncController.IsSyncInProgress;
            };
        }
    }
}
