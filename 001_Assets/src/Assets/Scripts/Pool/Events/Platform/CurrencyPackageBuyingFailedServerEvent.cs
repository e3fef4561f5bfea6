/*
 * Controller event reporting a failed currency package purchase. It carries only the transaction
 * origin, with no product or error detail.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class CurrencyPackageBuyingFailedServerEvent : AbstractControllerEvent
    {
        public TransactionOrigin origin;

        public CurrencyPackageBuyingFailedServerEvent(TransactionOrigin origin)
        {
            this.origin = origin;
        }
    }
}
