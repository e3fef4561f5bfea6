/*
 * Support provider that reads a contact email and a URL from settings at init and hands both to
 * Application.OpenURL: the URL for FAQs, a mailto link for the contact form.
 */
namespace Drarorel.ClientSDK.Support
{
	using System;
    using Drarorel;
	using Drarorel.Context;
	using Drarorel.Diagnostics;
	using Drarorel.Net;
    using Drarorel.Runtime;
    using Drarorel.SDK.Providers.Support;
	using Drarorel.Utilities;
    using UnityEngine;
    using Drarorel.Multiplayer.Providers.Models;
	using System.Collections.Generic;
	
#pragma warning disable 618
	[Obsolete("use HelpshiftProvider")] 
	public abstract class DefaultSupportProvider : SupportProviderBase
	{
		private string url;
		private string email;

		protected DefaultSupportProvider() { }

		protected override void OnInit()
		{
			var initResult = true;
			string initError = null;
			try
			{
				email = settings.Email;
				url = settings.Url;
			}
			catch (Exception e)
			{
				initResult = false;
				initError = ExceptionUtil.ToHeader(e) + Environment.NewLine + ExceptionUtil.ToMessage(e, false);
			}
			finally
			{
				// Runs in finally, so init always finishes; on a settings exception it reports
				// failure with the exception header and message.
				InitFinished(initResult, initError);
			}
		}

		public override void ShowFaq(string articleId = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null)
		{
			// Ignores articleId, and onCompleted is never invoked.
			Application.OpenURL(url);
		}

		public override void ShowContactForm(Dictionary<string, object> customMetadata = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null)
		{
			var subject ="Bugs found";
			var body = "Some text";
			Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
		}
	}
}
