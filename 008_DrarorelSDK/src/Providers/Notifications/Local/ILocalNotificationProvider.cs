namespace Drarorel.SDK.Providers.Notifications.Local
{
    using Drarorel.Providers;

    /// <summary>
    /// Schedules the registered local notifications when the application goes to the background.
    /// </summary>
    public interface ILocalNotificationProvider : IProvider
    {
        /// <summary>
        /// Registers a notification; a lower priority is scheduled first and a taken priority is
        /// replaced.
        /// </summary>
        void RegisterNotification(int priority, ILocalNotification notification);
    }
}
