/*
 * Container that parses and performs NotificationMessage objects; like IEventLocator, but with no
 * type-ID lookup.
 */
using Drarorel.Runtime.Model;
using Drarorel.Runtime.Notifications.Messages;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications
{
    public interface INotificationLocator : IContainer
    {
        object Parse(NotificationMessage e, Parser parser);
        void Perform(NotificationMessage e);
    }
}
