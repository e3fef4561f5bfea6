/*
 * Defines the base class that each store (in-app billing) provider extends. Subclasses implement
 * init, payment checks, product queries, purchase, consume and opening the store, and report
 * results through callbacks. The base holds shared state: StoreEvents built from the type given to
 * the constructor, product lists from the store and the server, currency symbols, and flags for
 * initialization, server verification and a running purchase.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Multiplayer.Payments;
using Drarorel.ClientSDK.Core;
using Drarorel.Diagnostics;
using Drarorel.Net.Handlers;

namespace Drarorel.ClientSDK.Store.Providers
{
    public abstract class AbstractStoreProvider
    {
        protected CustomTable currencySymbols;

        protected AbstractStoreProvider(Type type)
        {
            this.Events = new StoreEvents(type);
        }

        /// <summary>
        /// Products reported by the platform store are kept separately from the payable products
        /// known to the server.
        /// </summary>
        public List<StoreProduct> ProductsOnStore = new List<StoreProduct>();
        public Collection<PayableProduct> ProductsOnServer = new Collection<PayableProduct>();

        public StoreEvents Events { get; private set; }
        public bool IsInitialized { get; set; }
        public bool IsServerVerified { get; set; }
        public bool IsPurchaseRunning { get; set; }

        public void SetCurrencySymbols(CustomTable symbols)
        {
            currencySymbols = symbols;
        }
        #region abstract methods

        public abstract void Init(bool serverVerification, System.Action billingSupported,
                                    System.Action<string> billingNotSupported,
                                    System.Action initCompleted);

        public abstract void EnableLogging(bool enable);

        public abstract bool CanMakePayments();

        public abstract void RequestProductData(List<string> productListIds,
            System.Action<List<StoreProduct>, List<StoreTransaction>> success, System.Action<string> fail);

        /// <summary>
        /// Failure and cancellation both report a message with an integer code.
        /// </summary>
        public abstract void PurchaseProduct(string productId, 
            System.Action<StoreProduct, StoreTransaction> success,
            System.Action<string, int> fail, System.Action<String, int> cancelled);

        public abstract void ConsumeProduct(StoreTransaction transaction,
            System.Action<string> success, System.Action<string> fail);

        #endregion

        public abstract void OpenAppStore();

    }
}
