/*
 * Support provider that opens the help page URL for the FAQ and a mail composer addressed to the
 * stored email for contact. No SDK is involved, so Initialize does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Drarorel.ClientSDK.Support.Providers
{
	/// <summary>
	/// Dummy support provider.
	/// opens mailer by e-mail: eg. mailto:me@example.com?subject=Hello%20again&body=are%20you%20there?
	/// or opens a link to the Help Center.
	/// </summary>
	public class DummySupportProvider : BaseSupportProvider
	{
		private const string TAG = "DummySupportProvider";

		private string url;
		private string email;

		/// <summary>
		/// Initializes a new instance of the <see cref="Drarorel.ClientSDK.Support.Providers.DummySupportProvider"/> class.
		/// </summary>
		/// <param name="email">Email.</param>
		/// <param name="url">URL.</param>
		public DummySupportProvider(string email, string url)
		{
			this.email = email;
			this.url = url;
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public override void Initialize()
		{

		}

		/// <summary>
		/// Shows the faq.
		/// </summary>
		public override void ShowFaq()
		{
			// Opens the stored URL as given, with no check.
			Application.OpenURL(url);
		}

		/// <summary>
		/// Shows the contact form.
		/// </summary>
		/// <param name="customMetadata">Custom metadata.</param>
		public override void ShowContactForm(Dictionary<string, object> customMetadata = null)
		{
			string subject = "Bugs found";
			string body = "Some text";
			// Custom metadata is ignored, and the subject and body are fixed text appended to the
			// address.
			Application.OpenURL("mailto:"+email+"?subject="+subject+"&body="+body);
		}
	}
}
