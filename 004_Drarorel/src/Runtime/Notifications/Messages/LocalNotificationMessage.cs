/*
 * NotificationMessage subtype that adds only a parameterless constructor.
 */
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Notifications.Messages {
    public class LocalNotificationMessage : NotificationMessage {

        public LocalNotificationMessage() {
        }
    }
}
