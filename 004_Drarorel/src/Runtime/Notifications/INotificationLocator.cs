/*
 * Parses a NotificationMessage with a Parser and performs it, like the event locator; the internal
 * INotificationContext offers the same pair with Parse taking only the Parser.
 */
using Drarorel.Runtime.Models;
using Drarorel.Serialization;
using Drarorel.Runtime.Notifications.Messages;

namespace Drarorel.Runtime.Notifications {
    public interface INotificationLocator : IContainer {
        object Parse(NotificationMessage e, Parser parser);
        void Perform(NotificationMessage e);
    }

    interface INotificationContext {
        object Parse(Parser parser);
        void Perform(NotificationMessage e);
    }
}
