/*
 * Completes a currency purchase in two steps: ProcessEvent remembers the origin and subscribes to
 * the notification queue, and only when a currency notification empties that queue are success and
 * OnCurrencyPackageBought reported.
 */
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Client;
using System;
namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class CurrencyPackageBoughtEventProcessor : SingleEventProcessor<CurrencyPackageBoughtServerEvent>
    {
        protected TransactionOrigin tempOrigin;
        public Action<TransactionOrigin> OnCurrencyPackageBought;

        public CurrencyPackageBoughtEventProcessor()
        {
        }

        public override void ProcessEvent(CurrencyPackageBoughtServerEvent e)
        {
            // Overwritten by each event, so if two purchases arrive before the queue empties, the
            // callback receives the second one's origin.
            tempOrigin = e.origin;
            // Each processed event adds one more handler. It is removed only when a
            // currency notification (AddCurrency) empties the queue.
            Pool.Notifications.OnEmptyQueue += HandleNotificationComplete;
        }

        private void HandleNotificationComplete(int type)
        {
            // Queue-empty signals for other notification types are ignored and leave the handler
            // subscribed.
            if (type != (int)PoolNotifications.Type.AddCurrency) return;

            Pool.Notifications.OnEmptyQueue -= HandleNotificationComplete;

            Pool.Observer.FireEvent(new TransactionStateChangeEvent(TransactionStateChangeEvent.State.Successful));

            if (OnCurrencyPackageBought != null) OnCurrencyPackageBought.Invoke(tempOrigin);
        }
    }
}
