/*
 * Store provider contract and its enums. The provider lists store products, buys one by product
 * ID, opens the app store or rating page, and exposes whether a purchase is running. Results and
 * failures come back through each handler, with errors typed as StoreProviderErrorTypes. The many
 * alias names all map onto a smaller set of shared values.
 */
namespace Drarorel.Multiplayer.Providers.Models {
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Providers.Store;
	using Drarorel.Runtime;

	/// <summary>
	/// Only two distinct values exist: 0 for Default and its three aliases, and 1 for the second
	/// entry.
	/// </summary>
	public enum StoreProviderImplementationTypes {
		Default,
		Prime31,
		/// <summary>
		/// The store of the platform the game was built for: the default provider, whether asked
		/// for as native, build or custom store.
		/// </summary>
		Native = Default,
		Build = Default,
		Custom = Default
	}

	/// <summary>
	/// Implicit values run from None = 0 to ServiceInvokeError = 4. From 100 on, values are
	/// explicit and grouped by hundreds: the purchase names sit at 400 to 409, and the connection
	/// and server names at 600 to 602.
	/// </summary>
	public enum StoreProviderErrorTypes {
		None,

		ProviderNotInitialized,
		ProviderNotAvailable,
		Error,
		ServiceInvokeError,
		BillingNotSupported = 100,
		ErrorGettingPayableProducts = 200,
		ErrorGettingStoreProducts = 201,
		AnotherRequestDataInProgress = 202,

		StoreProductNotAvailableOnStore = 300,

		AnotherPurchaseInProgress = 400,
		PurchaseCancelled = 401,
		PurchasePaymentInvalid = 402,
		PurchaseProductNotDelivered = 403,
		PurchaseUnknownError = 404,
		PurchaseRejected = 405,
		PurchaseFailed = 406,

		DeveloperError = 500,
		ConsumeFailed = 400,

		StoreTransactionPurchaseFailedWithSupportRequired = 407,
		OPERATION_FAILED_CONSUME_LATER = 408,
		OPERATION_FAILED_FORCE_ROLLBACK = 409,
		OPERATION_FAILED_INVALID_PRODUCT_ID = 301,
		NoInternetConnection = 600,
		ServerRejection = 601,
		InitializationError = 602,

		// Other names the store providers and the game use for the errors above.
		Failed = Error,
		/// <summary>
		/// Like Failed above, these equal Error (3), so a check for Error also matches a provider
		/// reporting any of them.
		/// </summary>
		OPERATION_FAILED = Error,
		StoreUnknownError = Error,
		StoreIsInitializing = ProviderNotInitialized,
		SERVER_ERROR = ServiceInvokeError,
		NotSupported = BillingNotSupported,
		INVALID_DATA_RESPONSE = ErrorGettingPayableProducts,
		StoreProductDataDownloadFailed = ErrorGettingStoreProducts,
		StoreProductDataAlreadyDownloadingProductData = AnotherRequestDataInProgress,
		ProductsNotAvailable = StoreProductNotAvailableOnStore,
		IS_WORKING = AnotherPurchaseInProgress,
		UserCancelled = PurchaseCancelled,
		StoreTransactionPurchaseCancelled = PurchaseCancelled,
		Internal_PaymentValidationFailed = PurchasePaymentInvalid,
		OPERATION_FAILED_INVALID = PurchasePaymentInvalid,
		OPERATION_FAILED_NOT_DELIVERED = PurchaseProductNotDelivered,
		StoreTransactionPurchaseFailed = PurchaseFailed,
		StoreTransactionPurchaseDeveloperError = DeveloperError,
		StoreTransactionConsumeFailed = ConsumeFailed
	}

	public interface IStoreProvider {
		bool IsPurchaseRunning { get; }

		void GetProducts(RuntimeCompletionHandler<Collection<StoreProduct>, StoreProviderErrorTypes> onCompleted);
		/// <summary>
		/// Buys the store product with this ID and reports the resulting StoreTransaction or a
		/// store error.
		/// </summary>
		void PurchaseProduct(string productID, RuntimeCompletionHandler<StoreTransaction, StoreProviderErrorTypes> onCompleted);
		
		/// <summary>
		/// Both handlers here default to null, so callers may open the store or rating page without
		/// passing a callback.
		/// </summary>
		void OpenAppStore(RuntimeCompletionHandler<VoidResult, StoreProviderErrorTypes> onCompleted = null);
		void OpenRateApp(RuntimeCompletionHandler<VoidResult, StoreProviderErrorTypes> onCompleted = null);
	}
}
