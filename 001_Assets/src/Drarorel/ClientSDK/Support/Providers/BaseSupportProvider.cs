/*
 * Abstract contract for support providers: initialize once, then show the help pages or a contact
 * form. Metadata given to UpdateMetadata is kept for subclasses to use.
 */
using System.Collections.Generic;

namespace Drarorel.ClientSDK.Support.Providers
{
	/// <summary>
	/// Base support provider.
	/// </summary>
	public abstract class BaseSupportProvider
	{
		public bool IsInitialized { get; protected set; }

		/// <summary>
		/// Null until UpdateMetadata runs; each call replaces it rather than merging.
		/// </summary>
		protected Dictionary<string, object> metadata;

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public abstract void Initialize();

		/// <summary>
		/// Updates the metadata.
		/// </summary>
		/// <param name="dict">Dict.</param>
		public virtual void UpdateMetadata(Dictionary<string, object> dict)
		{
			metadata = dict;
		}

		/// <summary>
		/// Shows the faq.
		/// </summary>
		public abstract void ShowFaq();

		/// <summary>
		/// Shows the contact form.
		/// </summary>
		/// <param name="customMetadata">Custom metadata.</param>
		public abstract void ShowContactForm(Dictionary<string, object> customMetadata = null);
	}
}
