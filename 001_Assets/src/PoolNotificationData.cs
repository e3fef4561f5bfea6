/*
 * Notification data whose integer Type comes from a PoolNotifications.Type value.
 */
#region

using Assets.Scripts.Common.View;

#endregion

public class PoolNotificationData : NotificationData
{
    public PoolNotificationData(PoolNotifications.Type type)
    {
        Type = (int) type;
    }
}
