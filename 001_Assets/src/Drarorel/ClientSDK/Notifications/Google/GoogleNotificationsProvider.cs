namespace Drarorel.ClientSDK.Notifications.Google
{
	using Drarorel.ClientSDK.Plugins.Android;
	using Drarorel.Diagnostics;
	using Drarorel.Providers;
	using Drarorel.Providers.Models;
	using Drarorel.SDK;
	using Drarorel.SDK.Providers;
	using Drarorel.SDK.Providers.Device;
	using Drarorel.SDK.Providers.Notifications;
	using Drarorel.Utilities;
	using System;
	using System.Linq;

	/// <summary>
	/// This class handles Google GCM notifications.
	/// </summary>
	[ProviderRegistration(typeof(NotificationProviderBase), typeof(INotificationProvider))]
	public class GoogleNotificationsProvider : NotificationProviderBase
	{
		/// <summary>
		/// Bridge to the native GCM registration plugin.
		/// </summary>
		private GCMRegisterBridge gcmBridge = null;

		/// <summary>
		/// Gets a value indicating whether provider is allowed to run on background thread.
		/// During initialization this property is checked, and if MainThreadRequired is true, then this provider will not
		/// work on background thread. If method is called during runtime, it will ne executed on Main thread via Executors.
		/// Methods on background thread can not access Unity stuff, so all providers need access to Unity will have MainThreadRequired set 
		/// true, that will use Executor to marshal to Main thread until provider has been initialized.
		/// Marshaling is done by Executor class.
		/// </summary>
		protected override bool MainThreadRequired
		{
			get { return true; }
		}

		/// <summary>
		/// Performs specific initializations for this instance.
		/// </summary>
		protected override void OnInit()
		{
			try
			{
				base.OnInit();

				Logger.WriteDebug(GetTag("OnInit"), "Google push notification init with senderIDs=" + this.settings.SenderIds);
				// SenderIds is copied into an array because the bridge joins it into one
				// comma-separated string for the native side.
				string[] theArray = (string[])this.settings.SenderIds.ToArray(typeof(string));
				// The bridge constructor registers with the native plugin at once; if it throws,
				// the catch reports init failure.
				this.gcmBridge = new GCMRegisterBridge(theArray);
			}
			catch (Exception e)
			{
				string message = ExceptionUtil.ToHeader(e) + Environment.NewLine + ExceptionUtil.ToMessage(e);
				Logger.WriteWarning(GetTag("OnInit"), message);

				// Only the failure path calls InitFinished here; success is not reported from this
				// method.
				this.InitFinished(false, message);
			}
		}

		/// <summary>
		/// Performs specific de-initializations for this instance.
		/// </summary>
		protected override void OnDeInit()
		{
			if (gcmBridge != null)
			{
				// Unregisters on the native side before base teardown; nulling the field makes a
				// repeated deinit a no-op.
				gcmBridge.Destroy();
				gcmBridge = null;
			}

			base.OnDeInit();
		}
		
		protected override string GetNotificationOpenedPayload()
		{
			// Before init the device provider may not be ready, so an empty payload is returned
			// instead.
			if (IsInitialized)
			{
				return ProviderContainer.Get<DeviceProviderBase>().GetOpenedNotification();
			}
			else
			{
				Logger.WriteWarning(this.GetTag("GetNotificationOpenedPayload"), "Provider is not initialized. Empty notification payload will be return.");
				return string.Empty;
			}
		}

		/// <summary>
		/// Clears all notifications.
		/// </summary>
		protected override void ClearAllNotifications()
		{
			DeviceProviderBase dp = ProviderContainer.Get<DeviceProviderBase>();
			dp.ClearAllNotifications();
		}

		/// <summary>
		/// Checks for new notifications.
		/// </summary>
		/// <returns>Returns true if notification is received, false otherwise.</returns>
		protected override bool CheckForNotifications()
		{
			if (!IsInitialized)
			{
				return false;
			}
			
			// Guards against a bridge that was never created after init was reported as finished.
			if (gcmBridge == null)
			{
				// This is possible if init reports that plugin was initialied, but plugin itself failed, e.g. plugin did not find service JAR
				return false;
			}
			
			return gcmBridge.CheckForNotifications();
		}
	}
}
