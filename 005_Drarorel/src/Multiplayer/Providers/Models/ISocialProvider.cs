/*
 * Base social provider contract. Updating a connection setup returns a completion carrying the
 * updated setup or a social error, while login and logout report through a completion handler.
 */
namespace Drarorel.Multiplayer.Providers.Models {
	using Drarorel.Net;
	using Drarorel.Runtime;

	public interface ISocialProvider {
		RuntimeCompletion<IConnectionSetup, SocialProviderErrorTypes> UpdateConnectionSetup(IConnectionSetup connectionSetup);
		void Login(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted);
		void Logout(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted);
	}

	public enum SocialProviderErrorTypes {
		None,
		ProviderNotInitialized,
		ProviderNotAvailable,
		NotSupported,
		Error,
		PluginError,
		NotFound,
		OperationInProgress,
		OperationCancelled,
		ProviderLogin,
		TokenInvalidated,
		ProviderConfiguration,
		InvalidArgument,

		// Other names the providers use for the errors above.
		UserCancelled = OperationCancelled,
		/// <summary>
		/// Aliases share their target's value: Cancelled and UserCancelled both equal
		/// OperationCancelled (8), so comparisons cannot tell them apart.
		/// </summary>
		Cancelled = OperationCancelled,
		RuntimeError = Error,
		UndefinedError = Error,
		InvalidResponse = PluginError,
		PlatformError = PluginError
	}
}
