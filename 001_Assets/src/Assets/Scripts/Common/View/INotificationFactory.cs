namespace Assets.Scripts.Common.View
{
    /// <summary>
    /// Creates the notification view that shows the given data.
    /// </summary>
    public interface INotificationFactory
    {
        INotification GetNotificatiovationBy(NotificationData data);
    }
}
