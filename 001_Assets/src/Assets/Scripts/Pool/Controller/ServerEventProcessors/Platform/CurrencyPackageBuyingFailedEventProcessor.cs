/*
 * Reports a failed currency purchase at once: a failed TransactionStateChangeEvent is fired, then
 * OnCurrencyPackageBuyingFailed, if set, gets the origin taken straight from the server event.
 */
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Client;
using System;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class CurrencyPackageBuyingFailedEventProcessor : SingleEventProcessor<CurrencyPackageBuyingFailedServerEvent>
    {
        protected TransactionOrigin tempOrigin;
        public Action<TransactionOrigin> OnCurrencyPackageBuyingFailed;

        public CurrencyPackageBuyingFailedEventProcessor()
        {
        }

        public override void ProcessEvent(CurrencyPackageBuyingFailedServerEvent e)
        {
            Pool.Observer.FireEvent<TransactionStateChangeEvent>(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Failed));

            // Unlike the success processor, there is no wait for the notification queue here.
            if (OnCurrencyPackageBuyingFailed != null) OnCurrencyPackageBuyingFailed.Invoke(e.origin);
        }
    }
}
