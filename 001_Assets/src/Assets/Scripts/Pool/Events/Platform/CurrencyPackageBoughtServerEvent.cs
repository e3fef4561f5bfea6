/*
 * Controller event reporting a bought currency package. It carries the store product that was
 * bought and the transaction origin, so handlers know which purchase flow finished.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Drarorel.Multiplayer.Providers.Store;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class CurrencyPackageBoughtServerEvent : AbstractControllerEvent
    {
        public TransactionOrigin origin;
        public StoreProduct Product;

        public CurrencyPackageBoughtServerEvent(StoreProduct product, TransactionOrigin origin)
        {
            this.origin = origin;
            Product = product;
        }
    }
}
