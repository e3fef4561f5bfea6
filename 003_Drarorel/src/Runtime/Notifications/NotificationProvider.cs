/*
 * Resolves the INotificationLocator once, in the static constructor, and forwards payload parsing
 * from NotificationMessage.Deserialize to it.
 */
using Drarorel.Serialization;
using Drarorel.Runtime.Notifications.Messages;

namespace Drarorel.Runtime.Notifications
{
	internal static class NotificationProvider
	{
		static readonly INotificationLocator locator;
		
		static NotificationProvider()
		{
			locator = ContainerProvider.Get<INotificationLocator>(true);
		}
		
		public static object ParsePayload(NotificationMessage e, Parser parser)
		{
			return locator.Parse(e, parser);
		}
	}
}
