/*
 * Event that carries the store product tied to a quick package button, stored as the constructor
 * receives it.
 */
using Drarorel.Multiplayer.Providers.Store;

namespace Assets.Scripts.Pool.Events.FriendDialogs
{
    class BuyQuickPackageButtonPressedEvent : AbstractEvent
    {
        public StoreProduct Product;

        public BuyQuickPackageButtonPressedEvent(StoreProduct product)
        {
            this.Product = product;
        }
    }
}
