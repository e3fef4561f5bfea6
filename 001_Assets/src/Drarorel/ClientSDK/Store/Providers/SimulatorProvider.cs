/*
 * Simulates a store without any billing service, answering every call at once, on the caller's
 * thread, with data built from the server product list and fixed placeholder values. Init reports
 * billing as supported right away. RequestProductData builds ProductsOnStore from the requested
 * ids and the server prices, and returns no earlier transactions. PurchaseProduct returns a
 * transaction with a random id, and ConsumeProduct reports success. The fail and cancelled
 * callbacks are never invoked.
 */
using System;
using System.Collections.Generic;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Payments;

// ReSharper disable once CheckNamespace
namespace Drarorel.ClientSDK.Store.Providers
{
    public class SimulatorProvider : AbstractStoreProvider
    {
        private static string TAG = "Store Simulated Editor Store";


        public SimulatorProvider() : base(typeof (SimulatorProvider))
        {
            Logger.WriteDebug(TAG, "Initializing SimulatorProvider ...");
        }

        public override void Init(bool serverVerification,
                                  Action billingSupported,
                                  Action<string> billingNotSupported,
                                  Action initCompleted)
        {
            // Unlike the Google provider, initialization completes inside this call, and callbacks
            // run only after the flags are set.
            IsInitialized = true;
            IsServerVerified = serverVerification;
            IsPurchaseRunning = false;

            billingSupported();
            initCompleted();
        }

        public override void RequestProductData(List<string> productListIds,
                                                Action<List<StoreProduct>, List<StoreTransaction>> success,
                                                Action<string> fail)
        {
            // Rebuilds the shared list from scratch each time, so the list passed to success
            // changes on the next request.
            ProductsOnStore.Clear();
            foreach (var prod in productListIds)
            {
                // Matching uses the same game-id-dot-key rule as the Google provider, applied
                // directly to each requested id.
                var payableProduct = ProductsOnServer.Find(obj => ContextContainer.GameContext.Setup.GameID + "." + obj.Key == prod);

                if (IsServerVerified && payableProduct == null)
                { // check if we driven by server
                    Logger.WriteWarning(TAG, "ProductID '"+prod+"' doesn't exist on our server");
                }

                ProductsOnStore.Add(CreateProduct(prod, payableProduct));
            }
            // The simulator keeps no purchase history, so the transaction list is always empty.
            success(ProductsOnStore, new List<StoreTransaction>());
        }

        public override void PurchaseProduct(string productId,
                                             Action<StoreProduct, StoreTransaction> success,
                                             Action<string, int> fail,
                                             Action<string, int> cancelled)
        {
            IsPurchaseRunning = true;

            var simProductIdentifier = productId;
            // The int overload of UnityEngine.Random.Range excludes its upper bound, giving ids
            // "0" to "9999"; ids can repeat.
            var simTransactionIdentifier = string.Empty + UnityEngine.Random.Range(0, 10000);
            var simBase64EncodedTransactionReceipt = string.Empty; // Android only
            const int simQuantity = 1;

            // Null unless RequestProductData listed this id earlier.
            var pp = ProductsOnStore.Find(x => x.ProductId == productId);
            var transaction = CreateTransaction(simProductIdentifier, simTransactionIdentifier, simBase64EncodedTransactionReceipt, simQuantity);
            // The flag goes up and back down within this one call, before success runs.
            IsPurchaseRunning = false;
            success(pp, transaction);
        }

        public override void ConsumeProduct(StoreTransaction transaction, 
                                            Action<string> success, 
                                            Action<string> fail)
        {
            // Returns the transaction's own identifier, which is the random number string from
            // PurchaseProduct.
            success(transaction.transactionIdentifier);
        }

        public override void EnableLogging(bool enable)
        {
        }

        public override bool CanMakePayments()
        {
            return true;
        }

        public override void OpenAppStore()
        {
            UnityEngine.Application.OpenURL("http://store.steampowered.com/app/237970");
        }

        private StoreProduct CreateProduct(string prod, PayableProduct payableProduct)
        {
            Logger.WriteDebug(TAG, "StoreProduct CreateProduct payableProduct=" + payableProduct);
            // Needs a server product with at least one price; only the first price is used.
            var price = payableProduct.Prices[0];
            
            var priceInFloat = price.Value.Amount;
            // The price text is the plain number, while the currency-formatted text is built
            // below.
            var localizedPrice = priceInFloat.ToString();
            var productIdentifier = prod;
            // Title and description both repeat the product id.
            var localizedTitle = prod;
            var localizedDescription = prod;
            var currencyCode = price.Value.Currency.ToString();
            
            var currencySymbol = currencyCode;
            if (currencySymbols != null)
            {
                currencySymbol = currencySymbols.GetString(currencyCode, currencyCode);
            }

            // The "c" format uses the current culture; for example, 1.99 under en-US becomes
            // "$1.99", whatever currencyCode says.
            var localizetCurrencyPrice = string.Format("{0:c}", priceInFloat); // localized String
            // The country comes from the server price entry, not from the device as in the Google
            // provider.
            var countryCode = price.Country;

            var product = new StoreProduct(productIdentifier, localizedTitle, localizedPrice, localizedDescription, currencyCode, currencySymbol,
                    localizetCurrencyPrice, countryCode, priceInFloat, payableProduct);
            return product;
        }

        /// <summary>
        /// Builds a transaction from the passed ids and quantity. Signature and date are empty,
        /// match state is 0, and price is 0; bundle id, currency, store code and payload are fixed
        /// strings.
        /// </summary>
        private StoreTransaction CreateTransaction(string simProductIdentifier, string simTransactionIdentifier,
                                                   string simBase64EncodedTransactionReceipt, int simQuantity)
        {
            var simSignature = string.Empty;
            var simProductIdentifier_c = simProductIdentifier;
            var simTransactionIdentifier_c = simTransactionIdentifier;
            var simBase64EncodedTransactionReceipt_c = simBase64EncodedTransactionReceipt;
            var simQuantity_c = simQuantity;
            var simMatchState = 0;
            var storeBundleIdentifier = "com.drarorel.clientsdktest";
            float priceInFloat = 0f;
            var currency = "CZK"; // "CZK" or "USD". Accept String not int
            var storeCode = "unity_test";
            var developerPayload = "unity_editor";
            var simTransactionDate = string.Empty;
            
            var transaction = new StoreTransaction(
                GetType(),
                simSignature,
                simProductIdentifier_c,
                simTransactionIdentifier_c,
                simBase64EncodedTransactionReceipt_c,
                simTransactionDate,
                simMatchState,
                storeBundleIdentifier,
                simQuantity_c,
                developerPayload,
                currency,
                priceInFloat,
                storeCode);

            return transaction;
        }
    }
}
