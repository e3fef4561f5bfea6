/*
 * Static bridge from NotificationMessage.Deserialize to the INotificationLocator; the locator is
 * resolved once in the static constructor, so it must be registered in ContainerProvider before
 * first use.
 */
using Drarorel.Net;
using Drarorel.Principal;
using Drarorel.Runtime.Notifications.Messages;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Runtime.Notifications {
    internal static class NotificationProvider {
		static readonly INotificationLocator locator;
        
        static NotificationProvider() {
			locator = ContainerProvider.Get<INotificationLocator>();
		}

		public static object ParsePayload(NotificationMessage e, Parser parser) {
            return locator.Parse(e, parser);
		}
	}
}
