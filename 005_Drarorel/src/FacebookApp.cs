/*
 * Defines string key names for Facebook app data (API key, session key, user ID, app ID and access
 * token) plus a private cache key name.
 */
using System.Xml.Serialization;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Data.Persisted;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel
{
	public class FacebookApp
	{
		#region Variables and Constants


		private const string CACHE_KEY = "facebookApps";


		public const string API_KEY = "api_key";


		public const string SESSION_KEY = "session_key";


		public const string USER_ID = "user_id";


		public const string APP_ID = "app_id";


		public const string ACCESS_TOKEN = "access_token";
		#endregion
    }
}
