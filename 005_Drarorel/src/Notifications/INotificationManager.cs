using Drarorel.ClientSDK.Notifications.Providers;
using Drarorel.Multiplayer.Notification;

namespace Drarorel.Notifications
{
    /// <summary>
    /// Client implementation of notification system. Allows to register/use native notifications. <br />
	/// There are GCM, ADM, MPNS and APNS native systems for various platforms.
    /// </summary>
    public interface INotificationManager
    {
		/// <summary>
		/// Initialize notification manager for specified provider.
		/// </summary>
		/// <param name="provider">Provider</param>
		void Init(ClientSDK.Notifications.Providers.IProvider provider);

		/// <summary>
		/// Retrieves the requested notification data.
		/// </summary>
		/// <returns>The requested notification data.</returns>
		string GetNotificationOpenedPayload();

		/// <summary>
		/// Retrieves the requested notification data.
		/// </summary>
		/// <returns>The requested notification data.</returns>
		string GetRegistrationIdToken();
    }
}
