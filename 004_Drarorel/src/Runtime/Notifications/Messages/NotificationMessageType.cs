/*
 * Int-backed notification kinds; Unknown is 0, the value of an unset field.
 */
namespace Drarorel.Runtime.Notifications.Messages
{
    public enum NotificationMessageType
    {
        Unknown, // 0, 0000
        Triggered, // 1, 0001
        Scheduled, // 2, 0010
        Local // 3, 0011
    }
}
