/*
 * Notification kinds: triggered, scheduled or local, with Unknown as zero.
 */
namespace Drarorel.Runtime.Notifications.Messages
{
    public enum NotificationMessageType
    {
        Unknown = 0,
        Triggered = 1,
        Scheduled = 2,
        Local = 3
    }
}
