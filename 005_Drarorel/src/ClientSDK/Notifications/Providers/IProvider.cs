/*
 * Declares what a native notification provider offers: registering an INotificationReceiver for
 * its callbacks, querying registration state and ids, scheduling or clearing notifications, and an
 * Update method.
 */
using Drarorel.Multiplayer.Notification;

namespace Drarorel.ClientSDK.Notifications.Providers
{
    /// <summary>
    /// Public interface for a native notification provider.
    /// </summary>
    public interface IProvider
    {
        void Register(Multiplayer.Notification.INotificationReceiver receiver);

        void Unregister();

        bool IsRegistered();

        bool CheckForNotifications();

        string GetRegistrationId();

        string GetOpenedNotificationPayload();

        void ClearAllNotifications();

        /// <summary>
        /// Takes the title, message and NotifyTime carried by a LocalNotificationMessage.
        /// </summary>
        void ScheduleLocalNotification(LocalNotificationMessage notification);

        void SetNotificationsStatusBarEnabled(bool enable);

        void Update();
    }
}
