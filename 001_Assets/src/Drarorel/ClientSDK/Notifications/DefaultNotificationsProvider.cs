namespace Drarorel.ClientSDK.Notifications
{
	using Drarorel.Diagnostics;
	using Drarorel.Providers;
	using Drarorel.Providers.Models;
	using Drarorel.SDK.Providers;
	using Drarorel.SDK.Providers.Notifications;
	using Drarorel.Utilities;
	using UnityEngine;

	/// <summary>
	/// Default notification provider, used on platforms without push notification support.
	/// </summary>
	[Provider("Notifications", "DefaultNotoficationProvider")]
	[ProviderRegistration(typeof(NotificationProviderBase), typeof(INotificationProvider))]
	[ProviderDefault(typeof(NotificationProviderBase))]
	public class DefaultNotificationsProvider : NotificationProviderBase
	{
		#region CLASS PROPERTIES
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
		#endregion CLASS PROPERTIES

        #region PROTECTED METHODS

		/// <summary>
		/// Performs specific initializations for this instance.
		/// </summary>
		protected override void OnInit()
		{
			base.OnInit();
			
			// Init always fails on this provider; the message names the running platform for the
			// logs.
			string message = "Push notification is not supported for platform: " + Application.platform;
			this.InitFinished(false, message);
			// The failure is sent to the receiver by hand because no native registration callback
			// will ever arrive.
			this.Receiver.DispatchOnRegisteredFailed(message);		   // Unity doesn't post this message
		}
		
		protected override string GetNotificationOpenedPayload()
		{
			// No platform source exists, so the opened payload is always empty.
			return string.Empty;
		}

		/// <summary>
		/// Clears all notifications.
		/// </summary>
		protected override void ClearAllNotifications()
		{
			// No native notifications exist to clear; listeners still get a delete event with an
			// empty payload.
			this.Receiver.DispatchOnDeleteMessages(string.Empty); // Unity doesn't post this message
		}

		/// <summary>
		/// Checks for new notifications.
		/// </summary>
		/// <returns>Returns true if notification is received, false otherwise.</returns>
		protected override bool CheckForNotifications()
		{
			// Always reports a notification as received, as the Apple provider does.
			return true;
		}
        #endregion PROTECTED METHODS
	}
}
