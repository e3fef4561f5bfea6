/*
 * Class with only a public parameterless constructor and no members.
 */
using Drarorel.Utilities;

namespace Drarorel.Runtime.Notifications {
    public class NotificationConsumerBase {

        public NotificationConsumerBase() {
        }
    }
}
