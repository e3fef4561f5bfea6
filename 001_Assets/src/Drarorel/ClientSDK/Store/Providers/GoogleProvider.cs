/*
 * Adapts Google Play in-app billing, which answers through static events, to the callback
 * interface of AbstractStoreProvider. Init attaches one handler to each GoogleIABManager event and
 * then starts GoogleIAB. Each request method saves the caller's callbacks in fields and starts the
 * native call. The matching event handler later invokes those callbacks and sets them back to
 * null, so only one request of each kind can be pending at a time. Inventory results rebuild the
 * shared ProductsOnStore list, and purchase handlers search that list to attach price and currency
 * to each transaction.
 */
using System;
using System.Collections.Generic;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Payments;

// ReSharper disable once CheckNamespace
namespace Drarorel.ClientSDK.Store.Providers
{
    public class GoogleProvider : AbstractStoreProvider
    {
        private static string TAG = "Store GooglePlay";
        /// <summary>
        /// Stays false until billingSupportedEvent sets it, so CanMakePayments reports false before
        /// the billing check has answered.
        /// </summary>
        private bool _canMakePayments;
        /// <summary>
        /// Each callback field holds one pending request. A public request method sets it, and the
        /// handler for the matching event clears it after invoking it.
        /// </summary>
        private Action<StoreProduct, StoreTransaction> _purchaseProductSuccess;

        private Action<string, int> _purchaseProductFail;
        private Action<string, int> _purchaseProductCancelled;

        private Action<List<StoreProduct>, List<StoreTransaction>> _requestProductDataSuccess;
        private Action<string> _requestProductDataFail;

        private Action<string> _consumeProductSuccess;
        private Action<string> _consumeProductFail;
        /// <summary>
        /// Passed unchanged to GoogleIAB.init when Init runs.
        /// </summary>
        private string publicKey;


        public GoogleProvider(string publicKey) : base(typeof (GoogleProvider))
        {
            this.publicKey = publicKey;
        }

        public override void Init(bool serverVerification,
                                  Action billingSupported,
                                  Action<string> billingNotSupported,
                                  Action initCompleted)
        {
            // Stored in the base class, where the inventory handler reads it to decide whether a
            // product missing from the server deserves a warning.
            IsServerVerified = serverVerification;
            IsPurchaseRunning = false;


            // Both billing outcomes set IsInitialized to true, so it means the check has finished,
            // not that billing works; callers must still ask CanMakePayments.
            GoogleIABManager.billingSupportedEvent += () =>
            {
                Logger.WriteDebug(TAG, "billingSupportedEvent");
                _canMakePayments = true;
                IsInitialized = true;
                billingSupported();
                initCompleted();
            };
            GoogleIABManager.billingNotSupportedEvent += error =>
            {
                Logger.WriteDebug(TAG, "billingNotSupportedEvent with error: " + error);
                _canMakePayments = false;
                IsInitialized = true;
                billingNotSupported(error);
                initCompleted();
            };
            GoogleIABManager.queryInventorySucceededEvent += (purchases, skus) =>
            {
                Logger.WriteDebug(TAG, string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
                global::Prime31.Utils.logObject(purchases);
                global::Prime31.Utils.logObject(skus);

                // fill store products
                ProductsOnStore.Clear();
                foreach (var prod in skus)
                {
                    // A store SKU matches a server product when the game id, a dot and the product
                    // key join to its productId; for example, game id "g1" and key "gems" match
                    // "g1.gems".
                    var payableProduct = ProductsOnServer.Find(obj => ContextContainer.GameContext.Setup.GameID + "." + obj.Key == prod.productId);

                    // The product is still added with a null server product; the warning is only
                    // logged when server verification is on.
                    if (IsServerVerified && payableProduct == null)
                    { // check if we driven by server
                        Logger.WriteWarning(TAG, "ProductID '"+prod.productId+"' doesn't exist on our server");
                    }

                    ProductsOnStore.Add(CreateProduct(prod, payableProduct));
                }

                var transactions = new List<StoreTransaction>();
                foreach (var purchase in purchases)
                {
                    // find the store product of the purchase
                    var pp = ProductsOnStore.Find(x => x.ProductId == purchase.productId);
                    transactions.Add(CreateTransaction(purchase, pp));
                }
                _requestProductDataSuccess(ProductsOnStore, transactions);

                // Both inventory callbacks are cleared together, so the next RequestProductData
                // must supply fresh ones.
                _requestProductDataSuccess = null;
                _requestProductDataFail = null;

            };
            GoogleIABManager.queryInventoryFailedEvent += error =>
            {
                Logger.WriteDebug(TAG, "queryInventoryFailedEvent fetching prouduct data failed: " + error);
                _requestProductDataFail(error);

                _requestProductDataSuccess = null;
                _requestProductDataFail = null;
            };
            GoogleIABManager.purchaseSucceededEvent += (purchase) =>
            {
                Logger.WriteDebug(TAG, "purchaseSucceededEvent purchase " + purchase);
                // Looks the product up in the list from the last inventory query. If no query has
                // filled it, the success callback receives null.
                var pp = ProductsOnStore.Find(x => x.ProductId == purchase.productId);

                var transaction = CreateTransaction(purchase, pp);
                _purchaseProductSuccess(pp, transaction);

                _purchaseProductSuccess = null;
                _purchaseProductFail = null;
                _purchaseProductCancelled = null;

                // The flag set by PurchaseProduct is reset only here and in the failure handler,
                // after the callback has run.
                IsPurchaseRunning = false;
            };
            // failed and cancelled callbacks are the same for Google but the error code will differentiate cancelled but this is subject to change
            GoogleIABManager.purchaseFailedEvent += (error, response) =>
            {
                Logger.WriteDebug(TAG, "purchaseFailedEvent: " + error + ", response: " + response);
                if (response == 1) // user cancelled
                {
                    // Both branches pass the message as error, " - " and code joined, for example
                    // "x - 1", together with the raw code.
                    _purchaseProductCancelled(error + " - " + response, response); 
                }else
                {
                    _purchaseProductFail(error + " - " + response, response);
                }

                _purchaseProductSuccess = null;
                _purchaseProductFail = null;
                _purchaseProductCancelled = null;

                IsPurchaseRunning = false;
            };
            GoogleIABManager.consumePurchaseSucceededEvent += (purchase) =>
            {
                Logger.WriteDebug(TAG, "consumePurchaseSucceededEvent purchase: " + purchase);
                // The success callback gets the order id of the consumed purchase, not its product
                // id.
                _consumeProductSuccess(purchase.orderId);


                _consumeProductSuccess = null;
                _consumeProductFail = null;
            };
            GoogleIABManager.consumePurchaseFailedEvent += error =>
            {
                Logger.WriteDebug(TAG, "consumePurchaseFailedEvent failed: " + error);
                _consumeProductFail(error);


                _consumeProductSuccess = null;
                _consumeProductFail = null;
            };

            // Only logs; no callback is tied to this event.
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += (purchaseData, signature) =>
            {
                Logger.WriteDebug(TAG, "purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
            };


            // Comes after every handler is attached, so the result of the billing check finds its
            // handlers in place.
            GoogleIAB.init(publicKey);
        }

        public override void EnableLogging(bool enable)
        {
            GoogleIAB.enableLogging(enable);
        }

        public override bool CanMakePayments()
        {
            return _canMakePayments;
        }

        public override void RequestProductData(List<string> productListIds,
                                                Action<List<StoreProduct>, List<StoreTransaction>> success,
                                                Action<string> fail)
        {
            // Callbacks are saved before the query starts, so the inventory handlers have them
            // when the result arrives.
            _requestProductDataSuccess = success;
            _requestProductDataFail = fail;
            var productIds = productListIds.ToArray();            
            GoogleIAB.queryInventory(productIds);
        }

        public override void PurchaseProduct(string productId,
                                             Action<StoreProduct, StoreTransaction> success, 
                                             Action<string, int> fail, 
                                             Action<string, int> cancelled)
        {

            // Raised here and lowered only by the purchase success or failure handler.
            IsPurchaseRunning = true;
            _purchaseProductSuccess = success;
            _purchaseProductFail = fail;
            _purchaseProductCancelled = cancelled;
            
            Logger.WriteDebug(TAG, "PurchaseProduct: " + productId);
            // The same fixed developer payload string goes with every purchase. It comes back in
            // purchase.developerPayload and is copied into the transaction.
            GoogleIAB.purchaseProduct(productId, "consume_random_developer_payload");
        }

        public override void ConsumeProduct(StoreTransaction transaction, 
                                            Action<string> success,
                                            Action<string> fail)
        {
            _consumeProductSuccess = success;
            _consumeProductFail = fail;
            
            // Uses the transaction's productIdentifier, which CreateTransaction fills from
            // purchase.productId.
            GoogleIAB.consumeProduct(transaction.productIdentifier);
        }

        public override void OpenAppStore()
        {
            Device.Instance.openAppStore(string.Empty);
        }

        private StoreProduct CreateProduct(GoogleSkuInfo prod, PayableProduct payableProduct)
        {
            var id = prod.productId;
            var title = prod.title;
            var price = prod.price;
            var description = prod.description;
            var locale = prod.priceCurrencyCode;
            // Micros are millionths of the currency unit; for example, 1990000 becomes 1.99f.
            var priceInFloat = prod.priceAmountMicros / 1000000f;

            var currencySymbol = locale;
            if (currencySymbols != null)
            {
                // The symbol starts as the currency code and is replaced by the lookup only when a
                // currencySymbols table is set.
                currencySymbol = currencySymbols.GetString(locale, locale);
            }
            // The country comes from the device, not from the store listing.
            var countryCode = Device.Instance.GetCountry();
            var localizetCurrencyPrice = prod.price; // the price include $ for USA for example
            var product = new StoreProduct(id, title, price, description, locale, currencySymbol, localizetCurrencyPrice, countryCode, priceInFloat, payableProduct);
            return product;
        }

        private StoreTransaction CreateTransaction(GooglePurchase purchase, StoreProduct storeProduct)
        {
            var simProductIdentifier = purchase.productId;
            var simTransactionIdentifier = purchase.orderId;
            var simBase64EncodedTransactionReceipt = purchase.purchaseToken;
            // The transaction's date slot carries the purchase's full originalJson string.
            var simTransactionDate = purchase.originalJson; 
            var simSignature = purchase.signature;
            const int simQuantity = 1;             // Google purchase are always 1.
            // The purchase state enum is passed as its integer value in the match-state slot.
            var simMatchState = (int) purchase.purchaseState;
            var storeBundleIdentifier = purchase.packageName;
            var developerPayload = purchase.developerPayload;

            // These defaults remain when no store product was found for the purchase.
            float priceInFloat = 0f;
            var currency = string.Empty;

            Logger.WriteDebug(string.Empty, "StoreTransaction originalJson:" + simTransactionDate.ToString());

            string storeCode = "google";
            
            if (storeProduct != null)
            {
                Logger.WriteDebug(string.Empty, "StoreTransaction storeProduct:" + storeProduct.ToString());
                priceInFloat = storeProduct.PriceInFloat;
                currency = storeProduct.CurrencyCode;
                storeCode = "google";
            }


            // GetType() records the runtime provider type, so each transaction shows which
            // provider created it.
            var transaction = new StoreTransaction(
                GetType(),
                simSignature,
                simProductIdentifier,
                simTransactionIdentifier,
                simBase64EncodedTransactionReceipt,
                simTransactionDate,
                simMatchState,
                storeBundleIdentifier,
                simQuantity,
                developerPayload,
                currency,
                priceInFloat,
                storeCode);

            return transaction;
        }
  
    }
}
