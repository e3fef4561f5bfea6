/*
 * Builds store products and purchases locally instead of calling a payment backend.
 * RequestProductData turns each usable PayableProduct into a StoreProduct whose ID is the game ID
 * joined to the product key, and stores it in the shared productData. ShowPurchaseProductDialog
 * later searches that list by ID, creates a transaction with a random identifier and an MD5
 * receipt, and queues it with AddTransactionToConfirm only when the product is found. Consumption
 * completes immediately, and both store-opening calls open the same page.
 */
namespace Drarorel.ClientSDK.Store
{
	using System;

	using UnityEngine;

	using Drarorel.SDK.Providers;
	using Drarorel.SDK.Providers.Store;

	using static Drarorel.Core.ApplicationFrameworkCore;
	using Drarorel.Collections;
	using Drarorel.Diagnostics;
	using Drarorel.Multiplayer.Payments;
	using Drarorel.Multiplayer.Providers.Models;
	using Drarorel.Multiplayer.Providers.Store;
	using Drarorel.Providers;
	using Drarorel.Context;

	using Drarorel.Runtime;
	using Drarorel.Utilities;

	/// <summary>
	/// Registers the class under both the abstract base and the interface, and marks it as the
	/// default implementation of StoreProviderBase.
	/// </summary>
	[ProviderRegistration(
		new Type[] { typeof(StoreProviderBase) },
		new Type[] { typeof(IStoreProvider) }
	)]
	[Provider(
		"Store",
		"DefaultStoreProvider",
		ProviderForceInitializationType.Instant
	)]
	[ProviderDefault(typeof(StoreProviderBase))]
	public sealed class DefaultStoreProvider : StoreProviderBase, IStoreProvider
	{

		#region Properties

        protected override bool MainThreadRequired { get { return true; } }

		#endregion



		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultStoreProvider"/> class.
		/// </summary>
		public DefaultStoreProvider(
		) : base(
		)
		{
			// nothing to do
		}

        #endregion
		#region Private Methods

        // Initialization has nothing asynchronous to wait for, so after the base setup it reports
        // success right away through InitFinished(true).
        protected override void OnInit() {
            Logger.WriteDebug(GetTag("OnInit"), "Init DefaultStoreProvider settings=" + settings);
            
            base.OnInit();
            InitFinished(true);

        }
        protected override void RequestProductData(Collection<string> externalProductIDs, Collection<PayableProduct> payableProducts,
            RuntimeCompletionHandler<ProductData, StoreProviderErrorTypes> onCompleted)
        {
            // Tracks whether the error path already called onCompleted, so that each call ends in
            // exactly one callback, either the error or the product data.
            bool failed = false;
            try {
                // Clearing first makes a repeated request replace the list rather than append to
                // it. If an exception occurs partway through, productData keeps the products that
                // were added before it.
                productData.StoreProducts.Clear();
                foreach(PayableProduct payableProduct in payableProducts) {
                     
                     // Null entries and entries with a null or empty key are skipped with a
                     // warning instead of failing the whole request.
                     if(payableProduct == null)
                     {
                         Logger.WriteWarning(GetTag("RequestProductData"), "payableProduct is null and will be ignored");
                         continue;
                         
                     }
                     
                     if(StringUtil.IsNullOrEmpty(payableProduct.Key))
                     {
                         Logger.WriteWarning(GetTag("RequestProductData"), "payableProduct key is null and will be ignored");
                         continue;
                     }

                    // The game ID and the key are joined with a dot, so game ID "g1" and key
                    // "gems" give "g1.gems". ShowPurchaseProductDialog must receive this combined
                    // ID to find the product.
                    productData.StoreProducts.Add(CreateProduct( ContextContainer.GameContext.Setup.GameID + "." + payableProduct.Key, payableProduct));
                }
            } catch (Exception ex) {
                failed = true;
                onCompleted.DispatchError(ex);
            } finally {
                // Success is reported only when no exception was dispatched.
                if (!failed) {
                    onCompleted(
                        new RuntimeCompletion<ProductData, StoreProviderErrorTypes>(this.productData)
                    );
                }
            }
        }

        protected override void ShowPurchaseProductDialog(string productID,
            RuntimeCompletionHandler<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes> onCompleted)
        {
            // The flag is set for the duration of this method and is cleared in the finally block
            // whether or not scheduling threw.
            IsPurchaseRunning = true;
            try { 

				DispatcherX.MainThreadExecute(delegate () {
					string simProductIdentifier = productID;
					// Random.Range with int arguments excludes the upper bound, so the identifier
					// is a decimal string from 0 to 9999, and the receipt below is its MD5 hash.
					string simTransactionIdentifier = UnityEngine.Random.Range(0, 10000).ToString();
					string simBase64EncodedTransactionReceipt = CryptoUtil.ComputeMd5(simTransactionIdentifier);
					int simQuantity = 1;

					// For a found product, onCompleted is not called in this method. It is handed
					// to the transaction as its completion handler instead.
					Drarorel.Multiplayer.Providers.Store.StoreTransaction transaction = CreateTransaction(simProductIdentifier,
						simTransactionIdentifier, simBase64EncodedTransactionReceipt, simQuantity, onCompleted);

					Drarorel.Multiplayer.Providers.Store.StoreProduct product = this.productData.StoreProducts.Find(
						delegate(Drarorel.Multiplayer.Providers.Store.StoreProduct x)
						{
							return x.ProductId == productID;
						}
					);
					// An unknown ID ends the purchase with ProductsNotAvailable, and the
					// transaction created above is dropped without being queued.
					if (product == null) {
						onCompleted (new RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes> (StoreProviderErrorTypes.ProductsNotAvailable));
						return;
					}
					AddTransactionToConfirm (transaction);
					return;
				});
			} catch (Exception e) { 
				// This catch covers exceptions raised by the MainThreadExecute call itself and
				// reports them as Failed, with the exception and its message.
				onCompleted.Dispatch(
                    new RuntimeCompletion<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes>(
                            StoreProviderErrorTypes.Failed, e, e.Message)
                ); 
            } finally {
                IsPurchaseRunning = false;
            }
        }

        protected override void ForceFinishTransaction(string transactionIdentifier)
        {
            FinishTransaction(transactionIdentifier);
        }

		/// <summary>
		/// Consume product.
		/// </summary>
		/// <param name="transaction">Transaction.</param>
		/// <param name="onCompleted">On completed.</param>
        protected override void ConsumeProduct(Drarorel.Multiplayer.Providers.Store.StoreTransaction transaction, RuntimeCompletionHandler<string, StoreProviderErrorTypes> onCompleted){

			// Consumption succeeds immediately without changing any state, and it returns the
			// transaction's identifier as the result.
			onCompleted(
				new RuntimeCompletion<string, StoreProviderErrorTypes>(transaction.TransactionIdentifier)
			);
        }

		/// <summary>
		/// Opens the application store asynchronous.
		/// </summary>
		/// <param name="onCompleted">On completed.</param>
        public override void OpenAppStore(RuntimeCompletionHandler<VoidResult, StoreProviderErrorTypes> onCompleted = null)
        {
            Application.OpenURL( "https://play.google.com/store/apps/details?id=com.drarorel.PLT2&hl=en" );
            // The callback is optional; when it is null, only the page is opened.
            if( onCompleted != null )
            {
                onCompleted(
                    new RuntimeCompletion<VoidResult, StoreProviderErrorTypes>(VoidResult.Instance)
			    );
            }
        }
		/// <summary>
		/// Opens the application store asynchronous.
		/// </summary>
		/// <param name="onCompleted">On completed.</param>
        public override void OpenRateApp(RuntimeCompletionHandler<VoidResult, StoreProviderErrorTypes> onCompleted = null)
        {
            // Opens the same page as OpenAppStore and reports success in the same way.
            Application.OpenURL( "https://play.google.com/store/apps/details?id=com.drarorel.PLT2&hl=en" );
            if( onCompleted != null )
            {
                onCompleted(
                    new RuntimeCompletion<VoidResult, StoreProviderErrorTypes>(VoidResult.Instance)
			    );
            }
        }

        // Fills every display field from the first price entry and the combined ID; no localized
        // text is looked up.
        private Drarorel.Multiplayer.Providers.Store.StoreProduct CreateProduct(string prod, PayableProduct payableProduct)
        {
            Logger.WriteDebug(GetTag("CreateProduct"), "Drarorel.Multiplayer.Providers.Store.StoreProduct CreateProduct payableProduct=" + payableProduct);
            
            // Only the first entry of Prices supplies the amount, currency and country. An
            // exception thrown here propagates into RequestProductData's catch, which dispatches
            // it as an error.
            PayableProductPrice productPrice = payableProduct.Prices[0];
            float simPrice = productPrice.Value.Amount;
            string simLocalizedPrice = simPrice.ToString();
            // The combined ID is reused as the identifier, description and title, and it is passed
            // as the first constructor argument.
            string simCurrencyIdentifier = prod;
            string simLocalizedDescription = prod;
            string simLocalizedTitle = prod;
            string simCurrencyCode = productPrice.Value.Currency.ToString();
            string simCurrencySymbol = GetCurrencySymbol( simCurrencyCode );
            // "{0:c}" uses the current culture's currency format and does not depend on
            // simCurrencyCode. For example, 4.99 formats as "$4.99" under en-US whatever the
            // product's currency is.
            string simFormattedPrice = string.Format("{0:c}", simPrice);
            string simCountryCode = productPrice.Country;

            Drarorel.Multiplayer.Providers.Store.StoreProduct product = new Drarorel.Multiplayer.Providers.Store.StoreProduct(simCurrencyIdentifier, simLocalizedDescription, simLocalizedPrice, simLocalizedTitle, 
            simCurrencyCode, simCurrencySymbol, simFormattedPrice, simCountryCode, simPrice, payableProduct);

            return product;
        }

    // Combines the given product ID, transaction ID, receipt and quantity with fixed application,
    // platform, price and currency values. The result is a StoreTransaction with error code 0 and
    // an empty error string, and it carries the optional completion handler.
    private Drarorel.Multiplayer.Providers.Store.StoreTransaction CreateTransaction( string simProductIdentifier, string simTransactionIdentifier,
                                                                 string simBase64EncodedTransactionReceipt, int simQuantity,
                                                                 RuntimeCompletionHandler<Drarorel.Multiplayer.Providers.Store.StoreTransaction, StoreProviderErrorTypes> purchaseCompleted = null){
        //client simulator data
        string platformSpecificContainer = string.Empty;

        string productIdentifierValue = simProductIdentifier;
        string transactionIdentifierValue = simTransactionIdentifier;
        string transactionReceipt = simBase64EncodedTransactionReceipt;
        int quantity = simQuantity;
        int errorCode = 0;
        string applicationID = "com.drarorel.clientsdktest";
        float price = 0.0f;
        string currency = "CZK";
        string platform = "unity_test";
        string appType = "unity_editor";
        string error = string.Empty;

        Drarorel.Multiplayer.Providers.Store.StoreTransaction transaction = new Drarorel.Multiplayer.Providers.Store.StoreTransaction(GetType(), platformSpecificContainer, productIdentifierValue,
                                                    transactionIdentifierValue, transactionReceipt,
                                        error,
                                                    errorCode, applicationID, quantity, appType, currency,
                                                    price, platform, purchaseCompleted);
        return transaction;
    }

        #endregion
    }
}
