/*
 * Support provider contract: show the FAQ, optionally at one article, or a contact form with extra
 * metadata, and attach named metadata. Both views report a string or a support error;
 * InternalError equals Error (3).
 */
using System.Collections.Generic;
using Drarorel.Runtime;

namespace Drarorel.Multiplayer.Providers.Models {
	public enum SupportProviderErrorTypes {
		None,
		ProviderNotInitialized,
		ProviderNotAvailable,
		Error,
		InternalError = Error
	}

	public interface ISupportProvider {
		void ShowFaq(string articleId = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null);
		void ShowContactForm(Dictionary<string, object> customMetadata = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null);

		void AddMetadata(string name, object data);
	}
}
