/*
 * Forwards a PayablesLoadedCtrlEvent to the view layer by firing a PayablesLoadedEvent, which
 * carries no data, on Pool.Observer; no model or FSM state changes here.
 */
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Platform;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class PayablesLoadedEventProcessor : SingleEventProcessor<PayablesLoadedCtrlEvent>
    {
        private ClubFsm clubFsm;

        public PayablesLoadedEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
        }

        public override void ProcessEvent(PayablesLoadedCtrlEvent e)
        {
			Pool.Observer.FireEvent<PayablesLoadedEvent>(new PayablesLoadedEvent());
        }
    }
}
