/*
 * Settings for the Google social provider; AppID reads the "appId" entry, or an empty string.
 */
using Drarorel.Diagnostics;
using Drarorel.Data;
using Drarorel.Net;

namespace Drarorel.SDK.Providers.SocialNetworking.Google
{
	public class GoogleSocialProviderSettings : Drarorel.Providers.ProviderSettings
	{
		public GoogleSocialProviderSettings() : base() { }

		public string AppID { get { return GetString("appId", string.Empty); } }
	}
}
