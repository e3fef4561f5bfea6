/*
 * Adds screen-specific FSM handling to a failed cue recharge: both subclasses first fire the
 * shared failed transaction event, then the club menu goes back to CuesOwned and the after-match
 * screen back to Waiting.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Events.Platform;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class CueRechargingFailedEventProcessor : BaseCueRechargingFailedEventProcessor
    {
        private ClubFsm clubFsm;

        public CueRechargingFailedEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
            // Same postpone condition as the club recharge-success processor: true outside
            // BuyingInProgress.
            postponeCondition = (AbstractControllerEvent e) => clubFsm.State != ClubMenuState.BuyingInProgress;
        }

        public override void ProcessEvent(CueRechargingFailedServerEvent e)
        {
            base.ProcessEvent(e);

            clubFsm.ChangeState(ClubMenuState.CuesOwned);

        }
    }
    internal class AfterMatchCueRechargingFailedEventProcessor : BaseCueRechargingFailedEventProcessor
    {
        private AfterMatchFsm afterMatchFsm;

        public AfterMatchCueRechargingFailedEventProcessor(AfterMatchFsm afterMatchFsm)
        {
            this.afterMatchFsm = afterMatchFsm;
        }

        public override void ProcessEvent(CueRechargingFailedServerEvent e)
        {
            base.ProcessEvent(e);

            // Unlike the success path, which enters RepairingCue before the base call, the failure
            // path changes state only after the failed event has been fired.
            afterMatchFsm.ChangeState(AfterMatchState.Waiting);
        }
    }
}
