/*
 * Limits currency-change processing to bet payments: CanProcess accepts only currency events whose
 * reason is Bet. It replaces the base filter entirely, and processing is inherited.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    using Assets.Scripts.Pool.Events.User;

    public class BetPaidEventProcessor: CurrencyChangedEventProcessor
    {
        public override bool CanProcess(AbstractControllerEvent e)
        {
            var ev = e as CurrencyChangedServerEvent;
            return ev != null
                    && ev.Reason == PoolResourceController.Reason.Bet;
        }
    }
}
