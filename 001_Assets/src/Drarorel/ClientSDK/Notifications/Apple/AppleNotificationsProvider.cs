namespace Drarorel.ClientSDK.Notifications.Apple
{
	using Drarorel.ClientSDK.Core;
	using Drarorel.Diagnostics;
	using Drarorel.Providers;
	using Drarorel.Providers.Models;
	using Drarorel.SDK;
	using Drarorel.SDK.Providers;
	using Drarorel.SDK.Providers.Device;
	using Drarorel.SDK.Providers.Notifications;
	using Drarorel.Utilities;
	using System;
	using System.Collections;
	using UnityEngine;
	/// <summary>
	/// This class handles Apple Push Notifications.
	/// </summary>
	[ProviderRegistration(typeof(NotificationProviderBase), typeof(INotificationProvider))]
	public class AppleNotificationsProvider : NotificationProviderBase
	{
		/// <summary>
		/// Handle of the registration coroutine, kept so OnDeInit can kill it; null once it has
		/// been killed or was never started.
		/// </summary>
		private Coroutine registerCoroutine;
		private Coroutine checkPushCoroutine;
		/// <summary>
		/// Loop flag for CheckForPushNotification; cleared in OnDeInit so the loop ends even if the
		/// kill does not take effect at once.
		/// </summary>
		private bool checkPushRunning;

		#region ABSTRACT PROPERTIES OVERRIDES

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
		#endregion ABSTRACT PROPERTIES OVERRIDES

		#region OVERRIDE METHODS

		/// <summary>
		/// Performs specific initializations for this instance.
		/// </summary>
		protected override void OnInit()
		{
			try
			{
				base.OnInit();
				
				// RegisterForPushNotification returns null rather than an iterator, so the
				// coroutine manager is handed a null routine here.
				this.registerCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(this.RegisterForPushNotification(), null);

				// Start checking for push received
				this.checkPushRunning = true;
				this.checkPushCoroutine = SingletonMono<CoroutineManager>.Instance.RunCoroutine(this.CheckForPushNotification(), null);
			}
			catch (Exception e)
			{
				string message = ExceptionUtil.ToHeader(e) + Environment.NewLine + ExceptionUtil.ToMessage(e);
				Logger.WriteWarning(this.GetTag("OnInit"), message);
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
			if (Receiver != null)
			{
				// Listeners are told of unregistration before base teardown, while Receiver is
				// still available.
				Receiver.DispatchOnUnregistered(string.Empty);
			}

            base.OnDeInit();

			if (this.registerCoroutine != null)
			{
				SingletonMono<CoroutineManager>.Instance.KillCoroutine(this.registerCoroutine);
				this.registerCoroutine = null;
			}

			if (this.checkPushCoroutine != null)
			{
				// Clearing the flag first stops the loop at its next check even if the kill does
				// not land.
				this.checkPushRunning = false;
				SingletonMono<CoroutineManager>.Instance.KillCoroutine(this.checkPushCoroutine);
				this.checkPushCoroutine = null;
			}
		}
		
		protected override string GetNotificationOpenedPayload()
		{
			return ProviderContainer.Get<DeviceProviderBase>().GetOpenedNotification();
		}
		
		/// <summary>
		/// Checks for new notifications.
		/// </summary>
		/// <returns>Returns true if notification is received, false otherwise.</returns>
		protected override bool CheckForNotifications()
		{
			// Always reports a notification as received; no check is made on this platform.
			return true;
		}

		/// <summary>
		/// Clears all notifications.
		/// </summary>
		protected override void ClearAllNotifications()
		{
		}
		#endregion OVERRIDE METHODS

		#region Private methods

		/// <summary>
		/// Registers for push notifications.
		/// </summary>
		/// <returns>Always null.</returns>
		private IEnumerator RegisterForPushNotification()
		{
			Logger.WriteDebug(this.GetTag("RegisterForPushNotification"), "started");
			return null;
		}

		/// <summary>
		/// Coroutine for checking new push notifications.
		/// </summary>
		/// <returns>Returns IEnumerator object for Unity Coroutine.</returns>
		private IEnumerator CheckForPushNotification()
		{
			while (this.checkPushRunning)
			{
				this.GetPushNotification();
				// Polls once per settings.CheckTimeout seconds; the interval is re-read on every
				// pass, so a changed setting applies to the next wait.
				yield return new WaitForSeconds(this.settings.CheckTimeout);
			}

			// Clears the handle when the loop ends so OnDeInit does not kill a finished coroutine.
			checkPushCoroutine = null;
		}

		/// <summary>
		/// Gets a push notification.
		/// </summary>
		private void GetPushNotification()
		{
		}
		#endregion Private methods
	}
}
