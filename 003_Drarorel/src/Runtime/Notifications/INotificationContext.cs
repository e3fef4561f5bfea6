/*
 * Internal contract that parses a payload from a Parser and performs a NotificationMessage.
 */
using Drarorel.Runtime.Notifications.Messages;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications
{
    internal interface INotificationContext
    {
        object Parse(Parser parser);
        void Perform(NotificationMessage e);
    }
}
