/*
 * Ad provider contract with its result and error enums. IsReady returns its completion directly,
 * while Show and RequestAd report through the handler they are given; all three name the ad by
 * placement ID.
 */
namespace Drarorel.Multiplayer.Providers.Models {
	using Drarorel.Runtime;

	public interface IAdsProvider {
		RuntimeCompletion<bool, AdsProviderErrorTypes> IsReady (string placementId);
		void Show (string placementId, RuntimeCompletionHandler<AdsResult, AdsProviderErrorTypes> onCompleted);
		void RequestAd ( string placementId, RuntimeCompletionHandler<VoidResult, AdsProviderErrorTypes> onCompleted);
	}

	/// <summary>
	/// Both names are 0, so a default-initialised value compares equal to Failed.
	/// </summary>
	public enum AdsProviderErrorTypes {
		Failed,
		UnrecognizedError = Failed
	}
	/// <summary>
	/// Numbering starts at 1, so 0 names no implementation.
	/// </summary>
	public enum AdsProviderImplementationTypes {
		Fyber = 1,
		Trialpay = 2,
		Unity = 3,
	}
	public enum AdsResult {
		None, Completed, Skipped, Failed, Blocked,
		Finished = Completed,
		/// <summary>
		/// The ads guard blocked the ad.
		/// </summary>
		GuardProtection = Blocked
	}
	/// <summary>
	/// Implicit values run from None = 0 to Failed = 7; the explicit values 100 to 105 do not move
	/// if members are inserted above them.
	/// </summary>
	public enum AdsGuardProviderErrorTypes {
		None,
		ProviderNotInitialized,
		ProviderNotAvailable,
		Error,
		ErrorGettingPayableProducts,
		ServiceInvokeError,
		Cancelled,
		Failed,
		BillingNotSupported = 100,
		StoreProductNotAvailable = 101,

		PurchaseRejected = 102,
		InvalidItemSku = 103,
		DeveloperError = 104,
		PlayerCannotMakePayments = 105,
	}
}
