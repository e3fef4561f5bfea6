/*
 * Wraps the Java GCMRegister singleton. The constructor fetches it and calls register with the
 * sender IDs joined by commas, and the other methods forward to it. Off Android each method logs
 * an error or returns false or empty without touching Java. GoogleNotificationsProvider creates
 * one in OnInit and calls Destroy in OnDeInit.
 */
namespace Drarorel.ClientSDK.Plugins.Android
{
	using UnityEngine;
	using Drarorel.Diagnostics;

	public class GCMRegisterBridge
	{
		private const string CLASS_NAME_GCM_REGISTER = "com.drarorel.notification.GCMRegister";

		/// <summary>
		/// Static, so all bridges share one plugin object, and each new constructor on Android
		/// replaces it.
		/// </summary>
		static AndroidJavaObject _plugin;
		
		public GCMRegisterBridge(string[] senderIds)
		{
			if (Application.platform == RuntimePlatform.Android == false)
			{
				Logger.WriteError("GCMRegisterBridge", "Platform not supported " + Application.platform);
				return;
			}
			
			using (AndroidJavaClass pluginClass = new AndroidJavaClass(CLASS_NAME_GCM_REGISTER))
			{
				_plugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}

			if (Application.platform == RuntimePlatform.Android == false)
			{
				return;
			}
		   
			// For example, sender IDs {"a", "b"} are sent as "a,b".
			string senderIdsAsSingleString = string.Join(",", senderIds);
			_plugin.Call("register", senderIdsAsSingleString);
		}

		public void Destroy()
		{
			if (Application.platform == RuntimePlatform.Android == false)
			{
				return;
			}
			
			_plugin.Call("unregister");
		}

		public bool IsRegistered()
		{
			if (Application.platform == RuntimePlatform.Android == false)
			{
				return false;
			}

			return _plugin.Call<bool>("isRegistered");
		}

		public bool CheckForNotifications()
		{
			if (Application.platform == RuntimePlatform.Android == false)
			{
				return false;
			}

			return _plugin.Call<bool>("checkForNotifications");
		}

		public string GetRegistrationId()
		{
			if (Application.platform == RuntimePlatform.Android == false)
			{
				return string.Empty;
			}

			return _plugin.Call<string>("getRegistrationId");
		}
	}
}
