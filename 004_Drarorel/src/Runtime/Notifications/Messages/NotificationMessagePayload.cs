/*
 * Empty payload type whose Serialize and Deserialize do nothing. NotificationLocator uses it as
 * the payload type of its scheduled and local contexts.
 */
using Drarorel.Diagnostics;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Notifications.Messages {
    public class NotificationMessagePayload : INotificationMessagePayload {

        public NotificationMessagePayload() {
        }

        public void Serialize(Builder builder) {
        }

        public void Deserialize(Parser parser) {
        }
    }
}
