/*
 * NotificationMessage subtype that adds only a parameterless constructor and nothing else.
 */
using Drarorel.Diagnostics;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Notifications.Messages {
    public class ScheduledNotificationMessage : NotificationMessage {
        public ScheduledNotificationMessage() {
        }
    }
}
