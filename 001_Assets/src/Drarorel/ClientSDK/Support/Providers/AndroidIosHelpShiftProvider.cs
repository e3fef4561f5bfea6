/*
 * Support provider backed by the Helpshift SDK for help pages, conversations and push
 * registration. The constructor only stores the credentials, and Initialize installs the SDK and
 * must run before any other member, since the SDK handle is set there. Metadata is kept in the
 * base class and also forwarded to the SDK.
 */
using System.Collections.Generic;
using Drarorel.ClientSDK.Core;
using Drarorel.SDK.Utilities;


namespace Drarorel.ClientSDK.Support.Providers
{
	/// <summary>
	/// Androd Ios help shift provider.
	/// </summary>
	public class AndroidIosHelpShiftProvider : BaseSupportProvider
	{
		/// <summary>
		/// Credentials and the push registration id, stored until Initialize uses them.
		/// </summary>
		private string apiKey, domainName, appId, gcmId;

		private global::Helpshift.HelpshiftSdk help;

		/// <summary>
		/// Initializes a new instance of the <see cref="Drarorel.ClientSDK.Support.Providers.AndroidIosHelpShiftProvider"/> class.
		/// </summary>
		/// <param name="apiKey">Api key.</param>
		/// <param name="domainName">Domain name.</param>
		/// <param name="appId">App identifier.</param>
		/// <param name="gcmId">Gcm identifier.</param>
		public AndroidIosHelpShiftProvider(string apiKey, string domainName, string appId, string gcmId)
		{
			this.apiKey = apiKey;
			this.domainName = domainName;
			this.appId = appId;
			this.gcmId = gcmId;
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void Initialize()
		{
			Dictionary<string, string> config = new Dictionary<string, string>();
			config.Add("enableInAppNotification", "yes");

			help = global::Helpshift.HelpshiftSdk.getInstance();
			// Installs with in-app notifications enabled before registering for push.
			help.install(apiKey, domainName, appId, config);
			help.registerForPush(gcmId);
			IsInitialized = true;
		}

		/// <summary>
		/// Updates the metadata.
		/// </summary>
		/// <param name="dict">Dict.</param>
		public override void UpdateMetadata (Dictionary<string, object> dict)
		{
			base.UpdateMetadata (dict);
			// Keeps a copy in the base class so ShowContactForm can combine it with per-call
			// metadata.
			help.updateMetaData(dict);
		}

		/// <summary>
		/// Shows the faq.
		/// </summary>
		public override void ShowFaq()
		{
			help.showFAQs(new Dictionary<string, object>());
		}

		/// <summary>
		/// Shows the contact form.
		/// </summary>
		/// <param name="customMetadata">Custom metadata.</param>
		public override void ShowContactForm(Dictionary<string, object> customMetadata = null)
		{
			Dictionary<string, object> config = new Dictionary<string, object>();

			// Stored metadata goes along with the conversation only when custom metadata is given,
			// under "hs-custom-metadata", combined through Concat.
			if (customMetadata != null)
				config["hs-custom-metadata"] = metadata.Concat(customMetadata);

			help.showConversation(config);
		}
	}
}
