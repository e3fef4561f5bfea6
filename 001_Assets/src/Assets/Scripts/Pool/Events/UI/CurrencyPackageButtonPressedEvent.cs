/*
 * Event raised when a currency package is picked. It carries the store product and the currency
 * type the package is for.
 */
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Providers.Store;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class CurrencyPackageButtonPressedEvent : AbstractEvent
    {
        public StoreProduct Product;

        public CurrencyType Currency;

        public CurrencyPackageButtonPressedEvent(StoreProduct product, CurrencyType currency)
        {
            Product = product;
            Currency = currency;
        }
    }
}
