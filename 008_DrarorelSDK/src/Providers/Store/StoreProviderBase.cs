/*
 * Runs the shared in-app store flow that platform-specific subclasses plug into by supplying
 * product lookup, purchase dialog, consumption and forced finishing. Product listing goes from a
 * game-server payment product list to platform IDs, then to RequestProductData, whose pending
 * transactions are queued for confirmation before the product list is returned. Purchases run
 * ShowPurchaseProductDialog with analytics logged around it. Queued transactions are confirmed
 * strictly one at a time from the head of storeTransactionsToConfirm, either through the game
 * server's PerformPayment or by direct consumption. Consuming a transaction finishes it, which
 * dequeues it and starts confirming the next one.
 */
using Drarorel.Collections;
using Drarorel.Core;
using Drarorel.Data.Payment;
using Drarorel.Multiplayer.Payments;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Runtime;
using Drarorel.SDK.Providers.Analytics;
using Drarorel.SDK.Utilities;
using Drarorel.Utilities;
using System;

namespace Drarorel.SDK.Providers.Store {
    public abstract class StoreProviderBase : ProviderBase<StoreProviderSettings>, IStoreProvider {
        /// <summary>
        /// Replaced by nothing in this class after construction; subclasses may read or set it.
        /// </summary>
        protected ProductData productData;

        /// <summary>
        /// Starts empty and is overwritten with the server's list each time OnGetPaymentProducts
        /// runs.
        /// </summary>
        protected Collection<PayableProduct> payableProducts;

        /// <summary>
        /// Queue of transactions awaiting confirmation; index 0 is the one currently being
        /// confirmed, and entries leave only through FinishTransaction.
        /// </summary>
        private readonly Collection<StoreTransaction> storeTransactionsToConfirm;

        /// <summary>
        /// Stays null until a product request returns at least one product, then holds that first
        /// product's country code.
        /// </summary>
        private string storeCountryCode;

        /// <summary>
        /// Result shape that RequestProductData implementations return: the platform's products
        /// plus any store transactions it reports, which are then queued for confirmation.
        /// </summary>
        protected class ProductData {
            private Collection<StoreProduct> storeProducts;

            private Collection<StoreTransaction> storeTransactions;

            public ProductData() {
            }

            public ProductData(Collection<StoreProduct> storeProducts, Collection<StoreTransaction> storeTransactions) {
                this.storeProducts = storeProducts;
                this.storeTransactions = storeTransactions;
            }

            public Collection<StoreProduct> StoreProducts {
                get {
                    return storeProducts;
                }
            }

            public Collection<StoreTransaction> StoreTransactions {
                get {
                    return storeTransactions;
                }
            }
        }

        /// <summary>
        /// Pairs a store product with the transaction made for it; constructed empty or with both
        /// values, and read-only afterwards.
        /// </summary>
        public class PurchaseProductData {
            private StoreProduct storeProduct;

            private StoreTransaction storeTransaction;

            public PurchaseProductData() {
            }

            public PurchaseProductData(StoreProduct storeProduct, StoreTransaction storeTransaction) {
                this.storeProduct = storeProduct;
                this.storeTransaction = storeTransaction;
            }

            public StoreProduct StoreProduct {
                get {
                    return storeProduct;
                }
            }

            public StoreTransaction StoreTransaction {
                get {
                    return storeTransaction;
                }
            }
        }

        /// <summary>
        /// All collections are created empty here so that later loops and lookups never run on null
        /// before the first product fetch.
        /// </summary>
        protected StoreProviderBase() {
            productData = new ProductData(new Collection<StoreProduct>(), new Collection<StoreTransaction>());
            payableProducts = new Collection<PayableProduct>();
            storeTransactionsToConfirm = new Collection<StoreTransaction>();
        }

        public bool IsPurchaseRunning {
            get; protected set;
        }

        /// <summary>
        /// Clears the purchase flag on each init so a stale flag does not block PurchaseProduct.
        /// </summary>
        protected override void OnInit() {
            IsPurchaseRunning = false;
        }

        protected override void OnDeInit() {

        }

        /// <summary>
        /// Only these three values are copied onto the current settings after the base update;
        /// IsServerVerified decides later whether confirmation goes through the game server or
        /// straight to consumption.
        /// </summary>
        protected override void OnUpdateSettings(StoreProviderSettings newSettings) {
            base.OnUpdateSettings(newSettings);

            settings.IsServerVerified = newSettings.IsServerVerified;
            settings.EnableLogging = newSettings.EnableLogging;
            settings.CurrencySymbols = newSettings.CurrencySymbols;
        }

        public override string AnalyticsInitLogEvent() {
            return "store-inited";
        }

        #region IStoreProvider implementation

        public abstract void OpenAppStore(RuntimeCompletionHandler<VoidResult, StoreProviderErrorTypes> onCompleted = null);

        public abstract void OpenRateApp(RuntimeCompletionHandler<VoidResult, StoreProviderErrorTypes> onCompleted = null);

        /// <summary>
        /// Reports an initialization error through the callback at once; otherwise the fetch runs
        /// later through EnqueueWork and OnGetProducts.
        /// </summary>
        public void GetProducts(RuntimeCompletionHandler<Collection<StoreProduct>, StoreProviderErrorTypes> onCompleted) {

            var error = CheckInitialization<Collection<StoreProduct>, StoreProviderErrorTypes>();

            if (error != null) {
                RuntimeCompletionExt.Dispatch(onCompleted, error);

            } else {
                EnqueueWork(OnGetProducts, onCompleted);
            }
        }

        /// <summary>
        /// Input: IAP productID.
        /// Output: Game internal StoreTransaction object with transactionIdentifier, and a receipt to confirm at the gw server.
        /// </summary>
        public void PurchaseProduct(string productID, RuntimeCompletionHandler<StoreTransaction, StoreProviderErrorTypes> onCompleted) {
            // Both checks fail fast through the callback without queuing any work; a running
            // purchase is checked before the product ID.
            RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes> error = null;

            if (IsPurchaseRunning) {
                error = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.IS_WORKING, "Another purchase is running, please call PurchaseProduct only once!");

            } else if (string.IsNullOrEmpty(productID)) {
                error = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.OPERATION_FAILED_INVALID_PRODUCT_ID, "ProductID is null or empty.");
            }

            if (error != null) {
                RuntimeCompletionExt.Dispatch(onCompleted, error);

            } else {
                EnqueueWork(OnPurchaseProducts, productID, onCompleted);
            }
        }

        /// <summary>
        /// Returns currency symbol based on ISO 4217 alphabetic code
        /// </summary>
        /// <param name="currencyISOCode3">Currency alphabetic code in ISO 4217 alphabetic standard</param>
        /// <returns>The currency symbol in Unicode character, which represents ingame store currency</returns>
        public string GetCurrencySymbol(string currencyISOCode3) {
            // Null or empty codes return null without touching the settings.
            if (StringUtil.IsNullOrEmpty(currencyISOCode3)) {
                return null;
            }
            // The code serves both as the lookup key and as the second argument of GetString.
            return settings.CurrencySymbols.GetString(currencyISOCode3, currencyISOCode3);
        }

        public string GetStoreCountryCode(string defaultValue = "unknown") {
            // Passes the cached code, which is null before any product data arrived, together with
            // the caller's default.
            return StringUtil.Empty(storeCountryCode, defaultValue, false);
        }

        #endregion

        /// <summary>
        /// Implementations receive the platform product IDs built in OnGetPaymentProducts and must
        /// supply a ProductData whose StoreProducts and StoreTransactions are both non-null, since
        /// OnRequestProductData iterates and indexes them.
        /// </summary>
        protected abstract void RequestProductData(Collection<string> externalProductIDs, Collection<PayableProduct> payableProducts, RuntimeCompletionHandler<ProductData, StoreProviderErrorTypes> onCompleted);

        /// <summary>
        /// The result given to onCompleted is forwarded unchanged to the PurchaseProduct caller
        /// after analytics logging.
        /// </summary>
        protected abstract void ShowPurchaseProductDialog(string productID, RuntimeCompletionHandler<StoreTransaction, StoreProviderErrorTypes> onCompleted);

        /// <summary>
        /// Returns true when a transaction with the same receipt and identifier is already queued,
        /// in which case nothing is added. In every case it calls UpdateTransactionsToConfirm,
        /// which confirms the queue head, not necessarily the transaction just passed in.
        /// </summary>
        protected bool AddTransactionToConfirm(StoreTransaction transaction) {
            Drarorel.Diagnostics.Logger.WriteDebug(GetTag("AddTransactionToConfirm"), "transactionId=" + transaction.TransactionIdentifier);

            var exist = false;

            if (CollectionUtil.IsNotNullOrEmpty(storeTransactionsToConfirm)) {

                for (int i = 0; i < storeTransactionsToConfirm.Count; i++) {
                    
                    // Both the receipt and the identifier must match for a duplicate; the same
                    // identifier with another receipt is queued as a separate entry.
                    if (StringUtil.IsEquals(storeTransactionsToConfirm[i].Base64EncodedTransactionReceipt, transaction.Base64EncodedTransactionReceipt, true) &&
                        StringUtil.IsEquals(storeTransactionsToConfirm[i].TransactionIdentifier, transaction.TransactionIdentifier, true)) {

                        exist = true;
                        // Setting the index to Count ends the loop after the first match.
                        i = storeTransactionsToConfirm.Count; // break out of loop
                    }
                }
            }

            if (exist) {
                Drarorel.Diagnostics.Logger.WriteDebug(GetTag("AddTransactionToConfirm"), "transaction already exists transactionId="+transaction.TransactionIdentifier);

            } else {
                storeTransactionsToConfirm.Add(transaction);
            }

            UpdateTransactionsToConfirm();

            return exist;
        }

        /// <summary>
        /// Removes the first queued transaction whose identifier matches with ordinal string
        /// equality, then starts confirming the new head. If nothing matches, nothing is removed
        /// and the current head is confirmed again.
        /// </summary>
        protected void FinishTransaction(string transactionIdentifier) {
            Drarorel.Diagnostics.Logger.WriteDebug(GetTag("FinishTransaction"), "transactionId=" + transactionIdentifier);

            var storeTransaction = storeTransactionsToConfirm.Find(obj => obj.TransactionIdentifier == transactionIdentifier);

            if (storeTransaction != null) {
                storeTransactionsToConfirm.Remove(storeTransaction);
            }
            
            UpdateTransactionsToConfirm();
        }

        /// <summary>
        /// Called only from OnPerformPayment when the server demands a rollback; this class does
        /// not dequeue the transaction there itself.
        /// </summary>
        protected abstract void ForceFinishTransaction(string transactionIdentifier);

        /// <summary>
        /// The callback of an implementation drives the queue: ConsumeTransaction finishes the
        /// transaction inside it, so a callback that never fires leaves the queue stuck on this
        /// entry.
        /// </summary>
        protected abstract void ConsumeProduct(StoreTransaction transaction, RuntimeCompletionHandler<string, StoreProviderErrorTypes> onCompleted);

        /// <summary>
        /// First step of GetProducts: asks the game server for payable products, then hands off to
        /// OnGetPaymentProducts.
        /// </summary>
        private void OnGetProducts(RuntimeCompletionHandler<Collection<StoreProduct>, StoreProviderErrorTypes> onCompleted) {

            try {
                var gameContext = Drarorel.Context.ContextContainer.GetGameContext<Drarorel.Context.Game.IGameContextMultiplayer>();

                // Without a multiplayer game context and client there is no server to ask, so the
                // caller gets OPERATION_FAILED immediately.
                if (gameContext == null || gameContext.ClientGame == null) {
                    RuntimeCompletionExt.Dispatch(onCompleted, new RuntimeCompletion<Collection<StoreProduct>, StoreProviderErrorTypes>(StoreProviderErrorTypes.OPERATION_FAILED, "ClientGame is null!"));
                    return;
                }
                
                // The try block covers this call itself; if the callback runs later, exceptions
                // thrown inside it are outside this catch.
                gameContext.ClientGame.GetPaymentProducts(null,
                    (args) => {
                        RuntimeCompletion<Collection<StoreProduct>, StoreProviderErrorTypes> error = null;

                        // A null response, a server error and an empty list are each reported with
                        // their own error type; only a non-empty list moves on.
                        if (args == null) {
                            error = new RuntimeCompletion<Collection<StoreProduct>, StoreProviderErrorTypes>(StoreProviderErrorTypes.SERVER_ERROR, "No response from gw server!");

                        } else if (args.HasError) {
                            error = new RuntimeCompletion<Collection<StoreProduct>, StoreProviderErrorTypes>(args.Error, StoreProviderErrorTypes.INVALID_DATA_RESPONSE, "Error getting payableProducts from gw server!");

                        } else if (CollectionUtil.IsNullOrEmpty(args.Result)) {
                            error = new RuntimeCompletion<Collection<StoreProduct>, StoreProviderErrorTypes>(args.Error, StoreProviderErrorTypes.OPERATION_FAILED, "Empty payableProducts collection from gw server!");
                        }
                        
                        if (error != null) {
                            RuntimeCompletionExt.Dispatch(onCompleted, error);

                        } else {
                            OnGetPaymentProducts(args, onCompleted);
                        }
                    });

            } catch (Exception e) {
                RuntimeCompletionExt.DispatchError<Collection<StoreProduct>, StoreProviderErrorTypes>(onCompleted, e, null);
            }
        }

        /// <summary>
        /// Second step: stores the server list, maps every payable key to a platform product ID and
        /// asks the subclass for product data.
        /// </summary>
        private void OnGetPaymentProducts(Drarorel.Runtime.Services.CompletionArgs<Collection<PayableProduct>> args, RuntimeCompletionHandler<Collection<StoreProduct>, StoreProviderErrorTypes> onCompleted) {

            try {
                payableProducts = args.Result;

                var ids = new Collection<string>();
                for (int i = 0; i < payableProducts.Count; i++) {
                    // Each platform ID is the game ID, a dot and the payable key; with game ID
                    // "g1" and key "coins100" the ID becomes "g1.coins100".
                    ids.Add(Drarorel.Context.ContextContainer.GameContext.Setup.GameID + "." + payableProducts[i].Key);
                }
                
                RequestProductData(ids, args.Result,
                    (completion) => {
                        // A runtime error from the subclass is passed on as is, so the caller sees
                        // the platform's error rather than a new one.
                        if (completion.HasRuntimeError) {
                            RuntimeCompletionExt.Dispatch(onCompleted, new RuntimeCompletion<Collection<StoreProduct>, StoreProviderErrorTypes>(completion.RuntimeError));
                            return;
                        }
                        
                        OnRequestProductData(completion, onCompleted);
                    });

            } catch (Exception e) {
                RuntimeCompletionExt.DispatchError<Collection<StoreProduct>, StoreProviderErrorTypes>(onCompleted, e, null);
            }
        }

        /// <summary>
        /// Final step: queues all transactions the platform reported, records the country code and
        /// returns the products.
        /// </summary>
        private void OnRequestProductData(RuntimeCompletion<ProductData, StoreProviderErrorTypes> completion, RuntimeCompletionHandler<Collection<StoreProduct>, StoreProviderErrorTypes> onCompleted) {

            try {
                // Each call to AddTransactionToConfirm also triggers confirmation of the queue
                // head, so confirmation may start before the products reach the caller.
                foreach (var transaction in completion.Result.StoreTransactions) {
                    AddTransactionToConfirm(transaction);
                }

                // An empty product list leaves the previous country code in place.
                if (completion.Result.StoreProducts.Count > 0) {
                    storeCountryCode = completion.Result.StoreProducts[0].CountryCode;
                }

                RuntimeCompletionExt.DispatchSuccess(onCompleted, completion.Result.StoreProducts);

            } catch (Exception e) {
                RuntimeCompletionExt.DispatchError<Collection<StoreProduct>, StoreProviderErrorTypes>(onCompleted, e, null);
            }
        }

        /// <summary>
        /// Runs queued purchase work: logs a payment start, shows the platform dialog and returns
        /// its result.
        /// </summary>
        private void OnPurchaseProducts(string productID, RuntimeCompletionHandler<StoreTransaction, StoreProviderErrorTypes> onCompleted) {
            ProviderContainer.Get<AnalyticsProviderBase>().LogPayment(
                "payment-start",
                0L,
                productID, TAG, null, null, Drarorel.Providers.Models.AnalyticsProviderDestination.SERVER);
            try {
                ShowPurchaseProductDialog(productID, (args) => {
                    // The result is dispatched in finally so the caller still receives it if the
                    // analytics logging throws.
                    try {
                        ProviderContainer.Get<AnalyticsProviderBase>().LogPayment(productID, args, Drarorel.Providers.Models.AnalyticsProviderDestination.SERVER);
                    } finally {
                        RuntimeCompletionExt.Dispatch(onCompleted, args);
                    }
                });

            } catch (Exception e) {
                RuntimeCompletionExt.DispatchError<StoreTransaction, StoreProviderErrorTypes>(onCompleted, e, null);
            }
        }

        /// <summary>
        /// Confirms only the head of the queue; the next one starts when FinishTransaction removes
        /// the head, keeping at most one confirmation in flight from this path.
        /// </summary>
        private void UpdateTransactionsToConfirm() {

            if (CollectionUtil.IsNotNullOrEmpty(storeTransactionsToConfirm)) {
                Drarorel.Diagnostics.Logger.WriteDebug(GetTag("UpdateTransactionsToConfirm"), "UpdateTransactionsToConfirm: " + storeTransactionsToConfirm[0].TransactionIdentifier);

                ConfirmTransaction(storeTransactionsToConfirm[0]); //1 by 1 at a time to prevent mem allocation and errors at reponse
            }
        }

        /// <summary>
        /// Picks the confirmation route from settings: server verification, or direct consumption
        /// when verification is turned off.
        /// </summary>
        private void ConfirmTransaction(StoreTransaction transaction) {

            try {

                if (transaction == null) {
                    Drarorel.Diagnostics.Logger.WriteError(GetTag("ConfirmTransaction"), "Transaction to confirm is null");
                    return;
                }

                Drarorel.Diagnostics.Logger.WriteDebug(GetTag("ConfirmTransaction"), "TransID="+transaction.TransactionIdentifier);

                if (settings.IsServerVerified) {
                    ConfirmServerVerifiedTransaction(transaction);
                } else {
                    Drarorel.Diagnostics.Logger.WriteError(GetTag("ConfirmTransaction"), "Payment is not server verified. Please check game settings.");
                    ConsumeTransaction(transaction);
                }

            } catch (Exception e) {
                // Errors are reported to the handler stored on the transaction, not to a caller of
                // this method, with OPERATION_FAILED_CONSUME_LATER as the error type.
                if (transaction != null) {
                    RuntimeCompletionExt.DispatchError<StoreTransaction, StoreProviderErrorTypes>(transaction.purchaseProductCompletionHandler, e, StoreProviderErrorTypes.OPERATION_FAILED_CONSUME_LATER);
                } else {
                    Drarorel.Diagnostics.Logger.WriteError(e, GetTag("ConfirmTransaction"), null);
                }
            }
        }

        /// <summary>
        /// Sends the receipt and transaction details to the game server for verification. On any
        /// failure here the transaction stays queued, because only consumption leads to
        /// FinishTransaction.
        /// </summary>
        private void ConfirmServerVerifiedTransaction(StoreTransaction transaction) {

            var gameContext = Drarorel.Context.ContextContainer.GetGameContext<Drarorel.Context.Game.IGameContextMultiplayer>();
            if (gameContext == null || gameContext.ClientGame == null) {
                RuntimeCompletionExt.Dispatch(transaction.purchaseProductCompletionHandler, new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.SERVER_ERROR, "ClientGame is null!"));
                return;
            }

            // Sandbox mode comes from a static setting, not from the instance settings updated in
            // OnUpdateSettings.
            PerformPaymentProperties properties = new PerformPaymentProperties(StoreProviderSettings.IsSandbox, transaction.CurrencyCode, transaction.PriceInFloat, transaction.Base64EncodedTransactionReceipt);
            properties.Add("orderID", transaction.TransactionIdentifier);
            properties.Add("productID", transaction.ProductIdentifier);
            properties.Add("purchaseState", transaction.PurchaseState);
            properties.Add("packageName", transaction.PackageName);
            properties.Add("developerPayload", transaction.DeveloperPayload);

            gameContext.ClientGame.PerformPayment(transaction.ProductIdentifier,
                transaction.Channel,
                properties,
                (args) => {
                    RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes> error = null;

                    // Null response, server error and empty result each map to an error for the
                    // stored purchase handler; only a full result reaches OnPerformPayment.
                    if (args == null) {
                        Drarorel.Diagnostics.Logger.WriteError(GetTag("PerformPayment"), "args is null");
                        error = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.SERVER_ERROR, "No response from gw server!");

                    } else if (args.HasError) {
                        Drarorel.Diagnostics.Logger.WriteError(GetTag("PerformPayment"), "error args has error " + args.Error);
                        error = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(args.Error, StoreProviderErrorTypes.INVALID_DATA_RESPONSE, "Error payment verification from gw server!");

                    } else if (args.Result == null) {
                        error = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(args.Error, StoreProviderErrorTypes.INVALID_DATA_RESPONSE, "Empty result from gw server!");
                    }

                    if (error != null) {
                        RuntimeCompletionExt.Dispatch(transaction.purchaseProductCompletionHandler, error);

                    } else {
                        OnPerformPayment(args, transaction);
                    }
                });
        }

        /// <summary>
        /// Applies the server's verdict to the transaction, logs it, then picks one outcome in
        /// priority order: forced rollback, consumption, or deferral.
        /// </summary>
        private void OnPerformPayment(Drarorel.Runtime.Services.CompletionArgs<Multiplayer.Payments.Results.PaymentPerformResult> args, StoreTransaction transaction) {
            UpdateTransactionData(args, transaction);

            Drarorel.Diagnostics.Logger.WriteDebug(GetTag("PerformPayment"), string.Format("Transaction is {0} and will be {1}. Product is {2}. Force rollback {3}.",
                new object[] {
                    transaction.IsValid ? "valid" : "invalid",
                    transaction.Consume ? "consumed." : "not consumed.",
                    transaction.IsDelivered ? "delivered." : "not delivered.",
                    transaction.ForceRollback
                })
            );

            // The logged value is 0 only when the transaction is both valid and marked for
            // consumption, and 1 otherwise.
            ProviderContainer.Get<AnalyticsProviderBase>().LogPayment(
                "payment-validated",
                transaction.IsValid && transaction.Consume ? 0 : 1,
                transaction.TransactionIdentifier, GetType().Name, null, args.HasError ? args.Error.ToString() : null, Drarorel.Providers.Models.AnalyticsProviderDestination.SERVER);

            // Only a warning; dispatch below still runs with the null handler.
            if (transaction.purchaseProductCompletionHandler == null) {
                Drarorel.Diagnostics.Logger.WriteWarning(GetTag("PerformPayment"), "Purchase callback is null, maybe this is unfinished saved transaction.");
            }

            RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes> completion = null;
            CustomLogEventData logAnalyticsError = null;

            try {

                // Rollback wins over Consume: a transaction flagged both ways is force-finished
                // and never consumed here.
                if (transaction.ForceRollback) { // permanent invalid error handling
                    string error = "Force finish transaction (forceRollback == true) please check transactionIdentifier = " + transaction.TransactionIdentifier;
                    Drarorel.Diagnostics.Logger.WriteWarning(GetTag("PerformPayment"), error);

                    completion = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.OPERATION_FAILED_FORCE_ROLLBACK, error);

                    logAnalyticsError = new CustomLogEventData {
                        Action = "payment-consum-failed",
                        ST1 = "payments",
                        ST2 = GetType().Name,
                        Value1 = ApplicationFrameworkCore.RealtimeSinceStartup,
                        S2 = transaction.TransactionIdentifier,
                        Data = new CustomTable { { "error", error } }
                    };
                    // Runs after the completion is set, so the caller still gets the rollback
                    // error if this call throws.
                    ForceFinishTransaction(transaction.TransactionIdentifier);

                } else if (transaction.Consume) {

                    // Consumption goes ahead even when the product was not delivered; for example,
                    // Consume true with Delivered false yields OPERATION_FAILED_NOT_DELIVERED, yet
                    // ConsumeTransaction is still called.
                    if (transaction.IsDelivered) {
                        completion = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(transaction);

                    } else {
                        string error = "Transaction will be consumed but product not delivered.";
                        Drarorel.Diagnostics.Logger.WriteWarning(GetTag("PerformPayment"), error+" transactionIdentifier=" + transaction.TransactionIdentifier);
                        completion = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.OPERATION_FAILED_NOT_DELIVERED, error);
                    }

                    try {
                        ConsumeTransaction(transaction);
                    } catch (Exception e) {
                        // An exception from starting consumption replaces any earlier success or
                        // error with IS_WORKING.
                        completion = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.IS_WORKING, e);
                    }

                } else {
                    // Neither rollback nor consume: the transaction stays queued, and the error
                    // type tells a valid deferral from an invalid transaction.
                    string error = "Transaction will be consumed later.";
                    completion = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(transaction.IsValid ? StoreProviderErrorTypes.OPERATION_FAILED_CONSUME_LATER : StoreProviderErrorTypes.OPERATION_FAILED_INVALID, error);

                    logAnalyticsError = new CustomLogEventData {
                        Action = "payment-consum-failed",
                        ST1 = "payments",
                        ST2 = GetType().Name,
                        Value1 = ApplicationFrameworkCore.RealtimeSinceStartup,
                        S2 = transaction.TransactionIdentifier,
                        Data = new CustomTable { { "error", error } }
                    };
                }
            } finally {

                // Reached only if an exception escapes before any branch sets completion; that
                // exception still propagates after this block.
                if (completion == null) {
                    completion = new RuntimeCompletion<StoreTransaction, StoreProviderErrorTypes>(StoreProviderErrorTypes.SERVER_ERROR, "Undefined state.");
                }

                RuntimeCompletionExt.Dispatch(transaction.purchaseProductCompletionHandler, completion);

                if (logAnalyticsError != null) {
                    ProviderContainer.Get<AnalyticsProviderBase>().LogEvent(logAnalyticsError.Action, logAnalyticsError, Drarorel.Providers.Models.AnalyticsProviderDestination.SERVER_AND_CLIENT_LOCAL);
                }
            }
        }

        /// <summary>
        /// Copies the server's verdict onto the transaction before OnPerformPayment branches on it.
        /// </summary>
        private void UpdateTransactionData(Drarorel.Runtime.Services.CompletionArgs<Multiplayer.Payments.Results.PaymentPerformResult> args, StoreTransaction transaction) {
            // The currency is always overwritten, while a NaN price leaves the earlier price in
            // place.
            transaction.CurrencyCode = args.Result.Currency;

            if (!float.IsNaN(args.Result.Price)) {
                transaction.PriceInFloat = args.Result.Price;
            }

            if (CustomTable.IsNotNullOrEmpty(args.Result.Data)) {
                Drarorel.Diagnostics.Logger.WriteDebug(GetTag("PerformPayment"), "with gw server result data=" + args.Result.Data.ToJsonString());
                // Validity is rewritten only when the server sent data; an "error" or "warning"
                // key makes the transaction invalid, and without data the earlier IsValid value is
                // kept.
                transaction.IsValid = !(args.Result.Data.ContainsKey("error") || args.Result.Data.ContainsKey("warning"));
            } else {
                Drarorel.Diagnostics.Logger.WriteDebug(GetTag("PerformPayment"), "args.Result.Data is null");
            }

            transaction.Consume = args.Result.Consume;
            transaction.IsDelivered = args.Result.Delivered;
            transaction.ForceRollback = args.Result.ForceRollback;
            transaction.TransID = args.Result.TransID;
        }

        /// <summary>
        /// Consumes through the subclass, then logs and finishes whatever the outcome, so the queue
        /// moves to the next transaction even when consumption failed.
        /// </summary>
        private void ConsumeTransaction(StoreTransaction transaction) {
            ConsumeProduct(transaction, (args) => {
                ProviderContainer.Get<AnalyticsProviderBase>().LogConsumedTransaction(transaction, args, Drarorel.Providers.Models.AnalyticsProviderDestination.SERVER);
                FinishTransaction(transaction.TransactionIdentifier);
            });
        }
    }
}
