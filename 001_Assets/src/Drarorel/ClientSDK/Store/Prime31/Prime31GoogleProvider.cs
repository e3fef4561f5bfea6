/*
 * Connects the Prime31 Google in-app billing plugin to the store provider base. OnInit attaches
 * private handlers to the static GoogleIABManager events and then starts billing, so every result
 * comes back later through those events rather than as return values. Product queries, purchases
 * and consumes each keep one pending completion handler in a field: a second request while one is
 * pending is refused at once, and the matching success or failure event dispatches the result and
 * clears the field. Successful purchases become StoreTransactions handed to
 * AddTransactionToConfirm, and OnDeInit detaches the same handlers.
 */
namespace Drarorel.ClientSDK.Store.Prime31
{
	using System;
	using System.Collections.Generic;
	using Drarorel.Context;
	using Drarorel.Core;
	using Drarorel.Diagnostics;
	using Drarorel.Providers;
	using Drarorel.Runtime;
	using Drarorel.SDK.Providers;
	using Drarorel.Multiplayer.Providers.Models;
	using Drarorel.Multiplayer.Providers.Store;
	using Drarorel.SDK.Providers.Device;
	using Drarorel.SDK.Providers.Store;
	using Drarorel.Utilities;
	using Drarorel.Multiplayer.Payments;
	using Drarorel.Collections;
	using global::Prime31;

	[ProviderRegistration(new Type[] { typeof(StoreProviderBase) }, new Type[] { typeof(IStoreProvider), typeof(IPrime31StoreProvider) })]
	public sealed class Prime31GoogleProvider : StoreProviderBase, IStoreProvider, IPrime31StoreProvider
	{
		public Prime31GoogleProvider() { }

		protected override bool MainThreadRequired { get { return true; } }

		// Set the real salt here
		private static readonly byte[] CustomTransactionIdSalt = new byte[] { 0, 0, 0, 0, 0, 0, 0 };

		// Keeps the error text of the last billing-not-supported event; init still finishes with
		// true in that case.
		private string billingNotSupportedMessage = string.Empty;

		#region GoogleIABManager Events

		private void OnBillingSupportedEvent()
		{
			Logger.WriteDebug(GetTag("OnBillingSupportedEvent"), "billingSupportedEvent");
			// Both billing events end init with true, so init completes whether or not billing is
			// supported.
			InitFinished(true);
		}

		private void OnBillingNotSupportedEvent(string error)
		{
			Logger.WriteDebug(GetTag("OnBillingNotSupportedEvent"), "billingNotSupportedEvent with error: " + error);
			billingNotSupportedMessage = error;
			InitFinished(true);
		}

		// Pending product query; non-null means a query is in flight. RequestProductData sets it
		// and either inventory event clears it.
		private Drarorel.Runtime.RuntimeCompletionHandler<Drarorel.SDK.Providers.Store.StoreProviderBase.ProductData, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> requestProductCompletionHandler;

		private void OnQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			try
			{
				Logger.WriteDebug(GetTag("OnQueryInventorySucceededEvent"), string.Format("queryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
				Utils.logObject(purchases);
				Utils.logObject(skus);

				// Products are rebuilt from this response alone, so a repeated query does not
				// duplicate entries.
				productData.StoreProducts.Clear();
				foreach (GoogleSkuInfo prod in skus)
				{
					// Store SKUs carry the game ID as a prefix: with GameID "game" and key
					// "gems100", the payable product matches productId "game.gems100".
					Drarorel.Multiplayer.Payments.PayableProduct payableProduct = payableProducts.Find(obj => ContextContainer.GameContext.Setup.GameID + "." + obj.Key == prod.productId);
					// A missing server product only logs a warning when server verification is on;
					// the SKU is still added, with a null payable product.
					if (settings.IsServerVerified && payableProduct == null)
					{
						Logger.WriteWarning(GetTag("OnQueryInventorySucceededEvent"), "ProductID '" + prod.productId + "' doesn't exist on our server");
					}

					productData.StoreProducts.Add(CreateProduct(prod, payableProduct));
				}

				foreach (var purchase in purchases)
				{
					// Null when the owned purchase's SKU was not in this query's list;
					// CreateTransaction then falls back to a zero price and an empty country code.
					Drarorel.Multiplayer.Providers.Store.StoreProduct storeProduct = productData.StoreProducts.Find(x => x.ProductId == purchase.productId);
					Drarorel.Multiplayer.Providers.Store.StoreTransaction storeTransaction = CreateTransaction(purchase, storeProduct);
					productData.StoreTransactions.Add(storeTransaction);
				}

				RuntimeCompletionExt.DispatchSuccess(requestProductCompletionHandler, productData);
			}
			catch (System.Exception e)
			{
				RuntimeCompletionExt.DispatchError(requestProductCompletionHandler, e, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreProductDataDownloadFailed);
			}
			finally
			{
				// Cleared in finally so a later query is accepted even if building the data threw.
				requestProductCompletionHandler = null;
			}
		}

		private void OnQueryInventoryFailedEvent(string error)
		{
			Logger.WriteDebug(GetTag("OnQueryInventoryFailedEvent"), " fetching prouduct data failed: " + error);
			// Passes the plugin's error text through under StoreProductDataDownloadFailed and
			// frees the slot for the next query.
			RuntimeCompletionExt.Dispatch(requestProductCompletionHandler, new RuntimeCompletion<Drarorel.SDK.Providers.Store.StoreProviderBase.ProductData, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreProductDataDownloadFailed, error));
			requestProductCompletionHandler = null;
		}

		// Pending purchase; while non-null, ShowPurchaseProductDialog refuses new purchases.
		private Drarorel.Runtime.RuntimeCompletionHandler<Drarorel.Multiplayer.Providers.Store.StoreTransaction, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> purchaseProductCompletionHandler;

		private void OnPurchaseSucceededEvent(GooglePurchase purchase)
		{
			try
			{
				Logger.WriteDebug(GetTag("OnPurchaseSucceededEvent"), " purchase " + purchase);

				var storeProduct = productData.StoreProducts.Find(x => x.ProductId == purchase.productId);
				// The purchase handler goes into the transaction instead of being dispatched here,
				// so the caller hears back only after the confirmation step.
				var transaction = CreateTransaction(purchase, storeProduct, purchaseProductCompletionHandler);
				AddTransactionToConfirm(transaction);
			}
			catch (System.Exception e)
			{
				// A failure while building the transaction is reported as needing support, since
				// the store has already charged the purchase.
				RuntimeCompletionExt.DispatchError(purchaseProductCompletionHandler, e, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreTransactionPurchaseFailedWithSupportRequired);
			}
			finally
			{
				// Frees both guards on every path, so a new purchase can start after success or
				// failure.
				purchaseProductCompletionHandler = null;
				IsPurchaseRunning = false;
			}
		}

		private void OnPurchaseFailedEvent(string error, int response)
		{
			try
			{
				Logger.WriteDebug(GetTag("OnPurchaseFailedEvent"), error + ", response: " + response);
				RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> runtimeCompletion;

				// Response codes 1 and -1005 are reported as cancellation, 5 as developer error,
				// and any other code as a plain failure; the code is appended to the message.
				if (response == 1 || response == -1005)
				{ // user cancelled
					runtimeCompletion = new RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreTransactionPurchaseCancelled, error + " : " + response);
				}
				else if (response == 5)
				{ //developer error
					runtimeCompletion = new RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreTransactionPurchaseDeveloperError, error + " : " + response);
				}
				else
				{
					runtimeCompletion = new RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreTransactionPurchaseFailed, error + " : " + response);
				}

				RuntimeCompletionExt.Dispatch(purchaseProductCompletionHandler, runtimeCompletion);
			}
			finally
			{
				this.purchaseProductCompletionHandler = null;
				this.IsPurchaseRunning = false;
			}
		}

		// Pending consume; only one consume may run at a time.
		private Drarorel.Runtime.RuntimeCompletionHandler<string, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> consumeProductCompletionHandler;

		private void OnConsumePurchaseSucceededEvent(GooglePurchase purchase)
		{
			Logger.WriteDebug(GetTag("OnConsumePurchaseSucceededEvent"), " purchase: " + purchase);
			// The caller receives the consumed purchase's orderId.
			RuntimeCompletionExt.DispatchSuccess(consumeProductCompletionHandler, purchase.orderId);
			consumeProductCompletionHandler = null;
		}

		private void OnConsumePurchaseFailedEvent(string error)
		{
			Logger.WriteDebug(GetTag("OnConsumePurchaseFailedEvent"), " failed: " + error);
			RuntimeCompletionExt.Dispatch(consumeProductCompletionHandler, new RuntimeCompletion<string, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreTransactionConsumeFailed, error));
			consumeProductCompletionHandler = null;
		}


		// Only logs; this event does not move any pending request forward.
		private void OnPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
		{
			Logger.WriteDebug(GetTag("OnPurchaseCompleteAwaitingVerificationEvent"), " purchaseData: " + purchaseData + ", signature: " + signature);
		}
		#endregion

		protected override void OnInit()
		{
			Logger.WriteDebug(GetTag("OnInit"), "Init Prime 31 Google play store provider settings=" + settings);
			// The base runs first, then handlers are attached before GoogleIAB.init so the billing
			// events it raises reach them.
			base.OnInit();

			//subscribe to billing event
			GoogleIAB.enableLogging(settings.EnableLogging);
			GoogleIABManager.billingSupportedEvent += OnBillingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
			GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent += OnPurchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent += OnConsumePurchaseFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseCompleteAwaitingVerificationEvent;

			// init the billing system
			GoogleIAB.init(settings.PublicKey);
		}

		protected override void OnDeInit()
		{
			// Detaches exactly the handlers attached in OnInit, so a later OnInit does not
			// subscribe them twice.
			GoogleIABManager.billingSupportedEvent -= OnBillingSupportedEvent;
			GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
			GoogleIABManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
			GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
			GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceededEvent;
			GoogleIABManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailedEvent;
			GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnPurchaseCompleteAwaitingVerificationEvent;

			base.OnDeInit();
		}

		protected override void OnUpdateSettings(Drarorel.SDK.Providers.Store.StoreProviderSettings newSettings)
		{
			base.OnUpdateSettings(newSettings);

			// A changed public key is only logged, because billing was started with the old key;
			// only the logging flag is reapplied here.
			if (!StringUtil.IsEquals(settings.PublicKey, newSettings.PublicKey, true))
			{
				Logger.WriteWarning(GetTag("OnUpdateSettings"), "Store reinit is needed.");
			}

			GoogleIAB.enableLogging(settings.EnableLogging);
		}

		protected override void RequestProductData(Drarorel.Collections.Collection<string> externalProductIDs, Drarorel.Collections.Collection<Drarorel.Multiplayer.Payments.PayableProduct> payableProducts, Drarorel.Runtime.RuntimeCompletionHandler<Drarorel.SDK.Providers.Store.StoreProviderBase.ProductData, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> onCompleted)
		{
			// Rejects overlapping queries with StoreProductDataAlreadyDownloadingProductData
			// rather than overwriting the pending handler.
			if (requestProductCompletionHandler != null)
			{
				onCompleted(new RuntimeCompletion<Drarorel.SDK.Providers.Store.StoreProviderBase.ProductData, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreProductDataAlreadyDownloadingProductData, "RequestProductData already in progress.")); return;
			}
			requestProductCompletionHandler = onCompleted;

			try
			{
				// The IDs are copied into an array before the query is scheduled on the main
				// thread.
				string[] productIds = externalProductIDs.ToArray();
				ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
				{
					GoogleIAB.queryInventory(productIds);
				});
			}
			catch (System.Exception e)
			{
				// If scheduling throws, no inventory event will arrive, so the error is dispatched
				// here and the slot is freed.
				RuntimeCompletionExt.DispatchError(requestProductCompletionHandler, e);
				requestProductCompletionHandler = null;
			}
		}

		protected override void ShowPurchaseProductDialog(string productID, RuntimeCompletionHandler<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes> onCompleted)
		{
			// The guard is the pending handler, not IsPurchaseRunning.
			if (purchaseProductCompletionHandler != null)
			{
				onCompleted.Dispatch(new RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreTransactionConsumeFailed, "Another purchase is in progress."));
				return;
			}

			// Stays true until a purchase event or an exception path in the purchase events clears
			// it.
			IsPurchaseRunning = true;

			purchaseProductCompletionHandler = onCompleted;
			Logger.WriteDebug(GetTag("ShowPurchaseProductDialog"), "PurchaseProduct: " + productID);
			try
			{
				ApplicationFrameworkCore.DispatcherX.MainThreadExecute(() =>
				{
					try
					{
						// This fixed payload comes back as developerPayload and is stored as the
						// transaction's applicationUsername.
						GoogleIAB.purchaseProduct(productID, "consume_random_developer_payload");
					}
					catch (System.Exception e)
					{
						// A throw from the plugin call means no purchase event will follow, so the
						// error is reported here.
						RuntimeCompletionExt.DispatchError(this.purchaseProductCompletionHandler, e);
						this.purchaseProductCompletionHandler = null;
					}
				});
			}
			catch (System.Exception e)
			{
				RuntimeCompletionExt.DispatchError(this.purchaseProductCompletionHandler, e);
				this.purchaseProductCompletionHandler = null;
			}
		}

		/// <summary>
		/// Call when we are no longer shopping on the in-app store, so we didn't fail on some transaction
		/// </summary>
		protected override void ForceFinishTransaction(string transactionIdentifier)
		{
			// Delegates to the base FinishTransaction with the same identifier.
			this.FinishTransaction(transactionIdentifier);
		}

		protected override void ConsumeProduct(Drarorel.Multiplayer.Providers.Store.StoreTransaction transaction, Drarorel.Runtime.RuntimeCompletionHandler<string, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> onCompleted)
		{
			// Rejects a second consume while one is pending, keeping the first caller's handler.
			if (consumeProductCompletionHandler != null)
			{
				onCompleted(new RuntimeCompletion<string, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreTransactionConsumeFailed, "Consume already in progress.")); return;
			}
			consumeProductCompletionHandler = onCompleted;

			// The plugin consumes by product ID; the result arrives through the consume events.
			GoogleIAB.consumeProduct(transaction.ProductIdentifier);
		}

		public override void OpenAppStore(Drarorel.Runtime.RuntimeCompletionHandler<Drarorel.Runtime.VoidResult, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> onCompleted = null)
		{
			try
			{
				// Delegates to the device provider and maps any device error to StoreUnknownError
				// with its text; when onCompleted is null, the result is dropped.
				ProviderContainer.Get<Drarorel.SDK.Providers.Device.DeviceProviderBase>().OpenAppStore
				((Drarorel.Runtime.RuntimeCompletion<Drarorel.Runtime.VoidResult, Drarorel.SDK.Providers.Models.DeviceProviderErrorTypes> args) =>
				 {
					 if (onCompleted == null)
					 {
						 return;
					 }
					 if (args.HasRuntimeError)
					 {
						 onCompleted(new RuntimeCompletion<Drarorel.Runtime.VoidResult, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreUnknownError, args.RuntimeError.ToString()));
					 }
					 else
					 {
						 onCompleted(new RuntimeCompletion<Drarorel.Runtime.VoidResult, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Runtime.VoidResult.Instance));
					 }
				 }, string.Empty);
			}
			catch (System.Exception e)
			{
				RuntimeCompletionExt.DispatchError(onCompleted, e);
			}
		}

		public override void OpenRateApp(Drarorel.Runtime.RuntimeCompletionHandler<Drarorel.Runtime.VoidResult, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes> onCompleted = null)
		{
			try
			{
				// Same delegation and error mapping as OpenAppStore, for the rate-app page.
				ProviderContainer.Get<Drarorel.SDK.Providers.Device.DeviceProviderBase>().OpenRateApp
				((Drarorel.Runtime.RuntimeCompletion<Drarorel.Runtime.VoidResult, Drarorel.SDK.Providers.Models.DeviceProviderErrorTypes> args) =>
				 {
					 if (onCompleted == null)
					 {
						 return;
					 }
					 if (args.HasRuntimeError)
					 {
						 onCompleted(new RuntimeCompletion<Drarorel.Runtime.VoidResult, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes.StoreUnknownError, args.RuntimeError.ToString()));
					 }
					 else
					 {
						 onCompleted(new RuntimeCompletion<Drarorel.Runtime.VoidResult, Drarorel.Multiplayer.Providers.Models.StoreProviderErrorTypes>(Drarorel.Runtime.VoidResult.Instance));
					 }
				 }, string.Empty);
			}
			catch (System.Exception e)
			{
				RuntimeCompletionExt.DispatchError(onCompleted, e);
			}
		}

		private Drarorel.Multiplayer.Providers.Store.StoreProduct CreateProduct(GoogleSkuInfo prod, Drarorel.Multiplayer.Payments.PayableProduct payableProduct)
		{
			//based on http://www.prime31.com/unity3d/asset/androidinappbillingv3/documentation/GoogleIAB.html#androidiabform2
			var productIdentifier = prod.productId;
			var localizedTitle = prod.title; //v4 store doesnt return title
			var localizedPrice = prod.price;
			var localizedDescription = prod.description;
			var currencyCode = prod.priceCurrencyCode;
			// Micros divided by one million: 1990000 micros gives a price of 1.99.
			var priceAsDecimal = prod.priceAmountMicros / 1000000f;
			var symbol = base.GetCurrencySymbol(currencyCode);
			// The country comes from the device provider, not from the store SKU.
			var country = ProviderContainer.Get<DeviceProviderBase>().GetCountry();
			var currencyPriceAmountMicros = prod.price;
			return new Drarorel.Multiplayer.Providers.Store.StoreProduct(productIdentifier, localizedTitle, localizedPrice, localizedDescription, currencyCode, symbol, currencyPriceAmountMicros, country, priceAsDecimal, payableProduct);
		}

		private Drarorel.Multiplayer.Providers.Store.StoreTransaction CreateTransaction(GooglePurchase purchase, Drarorel.Multiplayer.Providers.Store.StoreProduct storeProduct, RuntimeCompletionHandler<StoreTransaction, StoreProviderErrorTypes> purchaseCompleted = null)
		{
			//TransactionIdentifier, ProductIdentifier, TransactionReceiptBase64, ReceiptRaw, Status, SKU, Quantity, ApplicationUsername, PriceInFloat, CurrencyPriceAmountMicros, Country, OnCompleted
			var productIdentifier = purchase.productId;
			var transactionIdentifier = purchase.orderId;
			// Without an orderId, an HMAC-MD5 of the purchase token keyed with the salt gives a
			// stable ID, so the same token always yields the same transaction ID.
			if (StringUtil.IsNullOrEmpty(transactionIdentifier))
			{
				transactionIdentifier = CryptoUtil.ComputeHmacMd5(CustomTransactionIdSalt, purchase.purchaseToken);
			}
			var transactionReceiptBase64 = purchase.purchaseToken;
			var receiptRaw = purchase.originalJson;
			var signature = purchase.signature;
			// Each Google purchase is recorded as a single unit.
			var quantity = 1;
			var status = (int)purchase.purchaseState;
			var apartmentUserName = purchase.packageName;
			var applicationUsername = purchase.developerPayload;
			Logger.WriteDebug(GetTag("CreateTransaction"), "StoreTransaction originalJson:" + receiptRaw);
			// These defaults remain when no store product matched the purchase.
			var priceInFloat = 0.0f;
			var countryCode = string.Empty;
			var packageName = "google";

			if (storeProduct != null)
			{
				Logger.WriteDebug(GetTag("CreateTransaction"), "StoreTransaction storeProduct:" + storeProduct);

				priceInFloat = storeProduct.PriceInFloat;
				countryCode = storeProduct.CurrencyCode;
				packageName = "google";
			}

			// The provider's runtime type is recorded in the transaction alongside the signature
			// and receipt.
			var storeTransaction = new Drarorel.Multiplayer.Providers.Store.StoreTransaction(this.GetType(), signature, productIdentifier, transactionIdentifier, transactionReceiptBase64, receiptRaw, status, apartmentUserName, quantity, applicationUsername, countryCode, priceInFloat, packageName, purchaseCompleted);
			return storeTransaction;
		}

	}
}
