/*
 * Runs in-app store purchasing over one or more registered store providers, keyed by their
 * concrete type, with one of them acting as the default for every overload that takes no type. A
 * purchase flows from PurchaseProduct to the provider, and its transaction then goes into a
 * confirmation queue. The queue optionally verifies each transaction with the game server,
 * consumes it through its provider, and removes it once the consume-succeeded event comes back.
 * Product lists are fetched by combining server-side payable products with the provider's store
 * data, and concurrent fetches share a single request.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Store.Providers;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Data.Payment;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Payments;
using Drarorel.Context;
using Drarorel.Multiplayer.Payments.Results;
using Drarorel.Runtime.Services;

namespace Drarorel.ClientSDK.Store
{
	/// <summary>
	/// Singleton that owns the provider registry, the pending-transaction queue and the currency
	/// symbol table shared by all providers.
	/// </summary>
	public class StoreManager : Singleton<StoreManager>
	{
		public const string TAG = "StoreManager";

		/// <summary>
		/// Keyed by the provider's runtime type, so each concrete provider type can be registered
		/// only once.
		/// </summary>
		private Dictionary<Type, AbstractStoreProvider> Providers = new Dictionary<Type, AbstractStoreProvider> ();

		public StoreManager ()
		{
		}

		private bool isSandbox;

		public bool IsSandbox {
			get{ return isSandbox;} 
			set{ isSandbox = value;} 
		}

		/// <summary>
		/// On by default; when on, product lists are seeded from the server and transactions are
		/// verified there before being consumed.
		/// </summary>
		private bool useServerVerification = true;

		public bool IsServerVerification {
			get{ return useServerVerification;} 
			set{ useServerVerification = value;} 
		}

		public StoreEvents Events()
		{
			// Needs AddProvider to have run first, because defaultProvider stays null until then.
			return defaultProvider.Events;
		}

		public StoreEvents Events(Type type)
		{
			return GetProvider(type).Events;
		}

		/// <summary>
		/// Adds a provider.
		/// </summary>
		/// <param name="instance">Instance.</param>
		/// <param name="enableLogging">If set to <c>true</c> enable logging.</param>
		/// <param name="isDefaultProvider">If set to <c>true</c> is default provider.</param>
		public void AddProvider(AbstractStoreProvider instance , bool enableLogging = false, bool isDefaultProvider = true)
		{
			// Measures the time from registration to init completion for the initialization
			// analytics event.
			var watch = Stopwatch.Start();
			// Add Listeners
			instance.Events.OnInitCompleted+= OnInitCompleted;
			// Consume success is what removes a transaction from the confirmation queue, so only
			// providers registered here drive that queue forward.
			instance.Events.ConsumePurchaseSucceeded += ConsumePurchaseSucceeded;
			// Transactions that arrive with a product list are queued for confirmation through
			// this listener.
			instance.Events.ProductListReceived +=	ProductListReceived;

			if(isDefaultProvider)
			{
				// isDefaultProvider defaults to true, so the most recently added provider becomes
				// the default unless the caller passes false.
				defaultProvider = instance;
			}
					
			// Dictionary.Add throws on a duplicate type, and by then the listeners are attached
			// and the default may already have been replaced.
			this.Providers.Add(instance.GetType(), instance);

			//init provider
			if (!IsInitialized(instance))
			{
				Drarorel.Diagnostics.Logger.WriteDebug(TAG, "Init store provider of type: " + instance.GetType());
				// Symbols are pushed before Init so the provider has them while it starts up;
				// providers added later receive whatever table is current at that moment.
				instance.SetCurrencySymbols(currencySymbols);
				instance.Init(IsServerVerification,
					() => {
					instance.Events.DispatchBillingSupported();
					},
					(error) => {
					instance.Events.DispatchBillingNotSupported(error);
					},
					() => {
					instance.Events.DispatchOnInitCompleted();
					// Elapsed milliseconds from the watch started on entry; for example, 250.4 ms
					// is logged as 250.
					long duration = Convert.ToInt64 (watch.ToDuration ().TotalMilliseconds);
					AnalyticHelpers.LogInitialization("store-inited", duration, instance.GetType ().Name, instance.CanMakePayments ());
					}
				);
				// Runs right after Init is issued, not after it completes.
				instance.EnableLogging (enableLogging);
			}
		}
		private AbstractStoreProvider defaultProvider;
		private IClientGame game;

		public void SetClientGame(IClientGame game)
		{
			this.game = game;
		}


		#region StoreProvider functions

		public void EnableLogging(bool enable)
		{
			defaultProvider.EnableLogging(enable);
		}

		public void EnableLogging (Type providerType, bool enable)
		{
			GetProvider(providerType).EnableLogging(enable);
		}

		public bool CanMakePayments()
		{
			return defaultProvider.CanMakePayments();
		}

		public bool CanMakePayments (Type providerType)
		{
			return GetProvider(providerType).CanMakePayments();;
		}

		public void OpenAppStore()
		{
			defaultProvider.OpenAppStore();
		}

		public void OpenAppStore(Type providerType)
		{
			GetProvider(providerType).OpenAppStore();
		}
		public bool IsInitialized()
		{
			return IsInitialized(defaultProvider);
		}

		/// <summary>
		/// Returns false for a type that was never registered, because GetProvider yields null.
		/// </summary>
		public bool IsInitialized(Type providerType)
		{
			var provider = GetProvider(providerType);
			return IsInitialized(provider);
		}

		private bool IsInitialized(AbstractStoreProvider provider)
		{
			return provider != null && provider.IsInitialized;
		}



		/// <summary>
		/// Gets the products.
		/// first the product list is received from the server.
		/// </summary>
		/// <param name="onDone">On done.</param>
		/// <param name="onFail">On fail.</param>
		public void GetProducts(System.Action<List<StoreProduct>> onDone, System.Action<string> onFail)
		{
			GetProducts(defaultProvider.GetType(), onDone, onFail);
		}

		/// <summary>
		/// Callbacks from every GetProducts call made while a fetch is pending; both lists are
		/// emptied together when that fetch ends.
		/// </summary>
		private List<System.Action<List<StoreProduct>>> onDoneList = new List<System.Action<List<StoreProduct>>>();
		private List<System.Action<string>> onFailList = new List<System.Action<string>>();
		/// <summary>
		/// Calls coalesce: only the first call of a batch starts a fetch, and later calls just
		/// enqueue their callbacks and receive that fetch's result, even if they passed another
		/// provider type. The flow is server payable products, then the provider's store data, then
		/// the callbacks, then the product-list event.
		/// </summary>
		public void GetProducts(Type providerType, System.Action<List<StoreProduct>> onDone, System.Action<string> onFail)
		{
			onDoneList.Add(onDone);
			onFailList.Add(onFail);
			if(onDoneList.Count > 1)
			{
				return;
			}

			var provider = GetProvider(providerType);
			// Server products are rebuilt from scratch on every fetch.
			provider.ProductsOnServer.Clear();
			List<String> productListIds = new List<string> ();
			GetPaymentProductsDataFromServer(result => {
				Logger.WriteDebug(TAG, "GetProducts " + (result == null 
					? "Result is null." 
					: " Count: " + result.Count));

				if (result != null && result.Count != 0) {
					result.FindAll (payable => payable != null).ForEach (payable => {
						Logger.WriteDebug(TAG, "GetProducts: payable product" + payable);
						// Store ids are the game id and the payable key joined by a dot; for
						// example, game "g1" and key "gems100" give "g1.gems100". With no server
						// data the list stays empty and the store is still queried.
						productListIds.Add (ContextContainer.GameContext.Setup.GameID + "." + payable.Key);
						provider.ProductsOnServer.Add (payable);
					});
				}

				RequestProductData(providerType, productListIds, (productsOnStore, transactionsToConfirm) => {
					// The lists are copied and cleared before the callbacks run, so a callback
					// that calls GetProducts again starts a fresh fetch.
					var temp = onDoneList.Clone ();
					onDoneList.Clear ();
					onFailList.Clear ();
					foreach(var callback in temp)
					{
						if (callback != null) {
							callback (productsOnStore);
						}
					}	
					// Raising this event also fires ProductListReceived above, which queues any
					// returned transactions for confirmation.
					provider.Events.DispatchProductListReceived (productsOnStore, transactionsToConfirm);
				}, error => {
					var temp = onFailList.Clone();
					onDoneList.Clear();
					onFailList.Clear();
					foreach(var callback in temp)
					{
						if (callback != null) {
							callback (error);
						}
					}
					provider.Events.DispatchProductListReceivedFailed (error);
				});
			});
		}

		public void GetProviderProducts(List<string> productListIds, System.Action<List<StoreProduct>> success, System.Action<string> fail)
		{
			GetProviderProducts(defaultProvider.GetType(), productListIds, success, fail);
		}

		/// <summary>
		/// Unlike GetProducts, this skips the server step and does no coalescing; the caller
		/// supplies the ids directly.
		/// </summary>
		public void GetProviderProducts(Type providerType,  List<string> productListIds, System.Action<List<StoreProduct>> success, System.Action<string> fail)
		{
			RequestProductData (providerType, productListIds, (productsOnStore, transactionsToConfirm) => {
				if (success != null) {
					success (productsOnStore);
				}
				Events (providerType).DispatchProductListReceived (productsOnStore, transactionsToConfirm);
			}, (error) => {
				if (fail != null) {
					fail (error);
				}
				Events (providerType).DispatchProductListReceivedFailed (error);
			});
		}

		/// <summary>
		/// Purchases the product.
		/// </summary>
		/// <param name="productId">Product identifier.</param>
		/// <param name="success">Success.</param>
		/// <param name="fail">Fail.</param>
		/// <param name="cancelled">Cancelled.</param>
		public void PurchaseProduct(string productId, Action<StoreTransaction> success = null, Action<string> fail = null, Action<string> cancelled = null)
		{
			PurchaseProduct(defaultProvider.GetType(), productId, success, fail, cancelled);
		}

		/// <summary>
		/// Purchases the product.
		/// </summary>
		/// <param name="providerType">Provider type.</param>
		/// <param name="productId">Product identifier.</param>
		/// <param name="success">Success.</param>
		/// <param name="fail">Fail.</param>
		/// <param name="cancelled">Cancelled.</param>
		public void PurchaseProduct(Type providerType, string productId, Action<StoreTransaction> success = null, Action<string> fail = null, Action<string> cancelled = null)
		{
			var provider = GetProvider(providerType);
			// A second purchase while one is running reports cancelled with an empty message and
			// logs no analytics.
			if (provider.IsPurchaseRunning)
			{
				Logger.WriteWarning(TAG, "Another purchase is running, please call PurchaseProduct only once!");
				
				if (cancelled != null)
				{
					cancelled(string.Empty);
				}
				return;
			}

			AnalyticHelpers.LogPayment("payment-start", 0, productId, providerType.Name);
			provider.PurchaseProduct(productId, (storeProduct, transaction) => {
				// The transaction is queued and confirmation started before the caller's success
				// callback runs.
				AddTransactionToConfirm(transaction);
				UpdateTransactionsToConfirm();
				if(success != null)
				{
					success(transaction);
				}
				provider.Events.DispatchPurchaseSucceeded(transaction, storeProduct.ProductId);
				// Price is logged in millionths; for example, 1.5 becomes 1500000.
				AnalyticHelpers.LogPayment("payment-success", Convert.ToInt64(transaction.priceInFloat * 1000000), productId, providerType.Name, transaction.currencyCode, transaction.transactionIdentifier);
			}, (message, responseCode) => {
				if(fail != null)
				{
					fail(message);
				}
				provider.Events.DispatchPurchaseFailed(message);
				AnalyticHelpers.LogPayment("payment-failed", responseCode, productId, providerType.Name, null, message);
			}, (message, responseCode) => {
				if(cancelled != null)
				{
					cancelled(message);
				}
				provider.Events.DispatchPurchaseCancelled(message);
				AnalyticHelpers.LogPayment("payment-cancelled", responseCode, productId, providerType.Name, null, message);
			});
		}

		#endregion

		/// <summary>
		/// Null until SetCurrencySymbols runs.
		/// </summary>
		private CustomTable currencySymbols;

		public void SetCurrencySymbols(CustomTable symbols)
		{
			currencySymbols = symbols;

			foreach (var keyValuePair in Providers)
			{
				keyValuePair.Value.SetCurrencySymbols (currencySymbols);
			}
		}

		public string GetCurrencySymbol(string currencyISOCode3)
		{
			if (currencySymbols == null) {
				return currencyISOCode3;
			}
			// Falls back to the code itself; for example, "EUR" with no entry in the table returns
			// "EUR".
			return currencySymbols.GetString (currencyISOCode3, currencyISOCode3);
		}

		#region private

		private void GetPaymentProductsDataFromServer(Action<Collection<PayableProduct>> success)
		{
			// Reports null instead of failing when server verification is off or no game is set,
			// so GetProducts goes on with an empty id list.
			if (!IsServerVerification || game == null) {
				success (null);
				return;
			}

			game.GetPaymentProducts((string[])null, new CompletionHandler<Collection<PayableProduct>>(args => {
				if (args != null) {
					if (args.HasError) {
						Logger.WriteError(TAG, "GetPaymentProductsDataFromServer error args is null or has error " + args.Error);
					} else {
						success(args.Result);
						return;
					}
				}
				// Reached on a null reply and on an error reply alike; only a clean reply passes
				// its result.
				success(null);
				})
			);
		}

		private void RequestProductData(Type providerType, List<string> productListIds, Action<List<StoreProduct>, List<StoreTransaction>> success, Action<string> fail)
		{
			var provider = GetProvider(providerType);

			// A provider that cannot make payments fails at once with an empty message and is
			// never asked for data.
			if(!provider.CanMakePayments())
			{
				fail(string.Empty);
				return;
			}

			provider.RequestProductData(productListIds, success, fail);
		}
		#endregion

		/// <summary>
		/// Queue of transactions awaiting verification and consumption, handled one at a time from
		/// the head.
		/// </summary>
		private readonly List<StoreTransaction> storeTransactionsToConfirm = new List<StoreTransaction>();

		public void AddTransactionToConfirm(StoreTransaction transaction)
		{
			Drarorel.Diagnostics.Logger.WriteDebug(TAG, "AddTransactionToConfirm: "+transaction.transactionIdentifier);
			// Duplicates are detected by transaction identifier and dropped with a log entry, so a
			// transaction reported both by a purchase and by a product list is queued only once.
			bool exists = storeTransactionsToConfirm.Exists(x=>x.transactionIdentifier.Equals(transaction.transactionIdentifier));
			if (!exists)
			{
				storeTransactionsToConfirm.Add(transaction);
			}
			else
			{
				Drarorel.Diagnostics.Logger.WriteDebug(TAG, "AddTransactionToConfirm: transaction already exists transactionId=" + transaction.transactionIdentifier);
			}
		}

		/// <summary>
		/// Each call starts a confirmation for the head entry; that entry stays queued until its
		/// consume-succeeded event removes it.
		/// </summary>
		public void UpdateTransactionsToConfirm()
		{
			if (storeTransactionsToConfirm.Count > 0)
			{
				Drarorel.Diagnostics.Logger.WriteDebug(TAG, "UpdateTransactionsToConfirm: "+storeTransactionsToConfirm[0].transactionIdentifier);
				ConfirmTransaction(storeTransactionsToConfirm[0]);
			}
		}

		/// <summary>
		/// Removing the finished entry and calling UpdateTransactionsToConfirm again moves the
		/// queue on to the next transaction.
		/// </summary>
		private void FinishTransaction(string transactionIdentifier)
		{
			Drarorel.Diagnostics.Logger.WriteDebug(TAG, "FinishTransaction: "+transactionIdentifier);
			StoreTransaction transaction = storeTransactionsToConfirm.Find(obj=> obj.transactionIdentifier == transactionIdentifier);
			if (transaction != null)
			{
				storeTransactionsToConfirm.Remove(transaction);
			}
			UpdateTransactionsToConfirm();
		}

		private void ConfirmTransaction(StoreTransaction transaction)
		{
			Drarorel.Diagnostics.Logger.WriteDebug(TAG, "ConfirmTransaction: "+transaction.transactionIdentifier);
			//if server verification is enabled. Verify the transaction on the server!
			if (IsServerVerification)
			{
				// The server request carries the sandbox flag, the currency, the price and the
				// receipt, plus the store order fields added below.
				PerformPaymentProperties productProperties = new PerformPaymentProperties(isSandbox, 
					transaction.currencyCode,
					transaction.priceInFloat,
					receiptData: transaction.base64EncodedTransactionReceipt);

				productProperties.Add("orderID", transaction.transactionIdentifier);
				productProperties.Add("productID", transaction.productIdentifier);
				productProperties.Add("purchaseState", transaction.purchaseState);
				productProperties.Add("packageName", transaction.packageName);
				productProperties.Add("developerPayload", transaction.developerPayload);

				game.PerformPayment(transaction.productIdentifier, transaction.channel, productProperties, new CompletionHandler<PaymentResult>(args => {
					if(args != null)
					{
						if (args.HasError) {
						    Logger.WriteError (TAG, "PerformPayment error args has error " + args.Error);
						}
					    Logger.WriteDebug(TAG, "PerformPayment transaction was successfully verified with result "+ (args.Result != null ? args.Result.ToString() : "null"));
					}
					else
					{
					    Logger.WriteError(TAG, "PerformPayment error args is null");
					}

					// Consumption goes ahead whatever the server reply was; if no provider matches
					// the transaction's type, nothing is consumed and the entry stays at the head.
					var provider = GetProvider(transaction.providerStoreType);
					if (provider != null)
					{
						// The logged code is 1 when the reply was null or had an error, and 0
						// otherwise.
						AnalyticHelpers.LogPayment ("payment-validated", (args == null || args.HasError ? 1 : 0), transaction.transactionIdentifier, provider.GetType().Name, null, args != null && args.HasError ? args.Error.ToString() : null);
						provider.ConsumeProduct(transaction, transactionId => {
							Events (transaction.providerStoreType).DispatchConsumePurchaseSucceeded (transactionId);

							ApplicationManager.Get<ApplicationBase>().InitAdsGuard();
							AnalyticHelpers.LogPayment("payment-end", 0, transactionId, provider.GetType().Name);
						}, error => {
							Events(transaction.providerStoreType).DispatchConsumePurchaseFailed(error);
							AnalyticHelpers.LogPayment("payment-consum-failed", 0, transaction.transactionIdentifier, provider.GetType().Name, null, error);
						}
						);
					}
				}));
			}
			else //consume product!
			{
				// Without server verification the transaction is consumed directly, and no
				// analytics are logged.
				var provider = GetProvider(transaction.providerStoreType);
				if (provider != null)
				{
					provider.ConsumeProduct(transaction,
						transactionId =>
						{
							Events(transaction.providerStoreType).DispatchConsumePurchaseSucceeded(transactionId);
						}, error =>
						{
							Events(transaction.providerStoreType).DispatchConsumePurchaseFailed(error);
						});
				}
			}
		}

		private AbstractStoreProvider GetProvider(Type type)
		{
			AbstractStoreProvider ret = null;
			// Returns null for an unregistered type; callers that dereference the result unguarded
			// will throw.
			this.Providers.TryGetValue(type, out ret);
			return ret;
		}

		private void OnInitCompleted (Type providerType)
		{
			Drarorel.Diagnostics.Logger.WriteDebug(TAG, providerType + "Events callback OnInitCompleted");
		}

		private void ConsumePurchaseSucceeded (Type providerType, string transactionIdentifier)
		{
			Drarorel.Diagnostics.Logger.WriteDebug(TAG, providerType + "Events ConsumePurchaseSucceeded");
			// Consume success is the only path that removes a transaction from the queue.
			FinishTransaction(transactionIdentifier);
		}

		private void ProductListReceived (Type providerType, List<StoreProduct> products, List<StoreTransaction> transactionsToConfirm)
		{
			Drarorel.Diagnostics.Logger.WriteDebug(TAG, providerType + "Events ProductListReceived");
			// Transactions the provider reports alongside a product list are queued and
			// confirmation starts at once.
			foreach(var trans in transactionsToConfirm)
			{
				AddTransactionToConfirm(trans);
			}
			UpdateTransactionsToConfirm();
		}
	}
}
