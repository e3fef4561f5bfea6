/*
 * A NotificationMessage subtype that adds no fields or behavior of its own.
 */
using Drarorel.Runtime.Messages;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications.Messages
{
	public class LocalNotificationMessage : NotificationMessage
	{
		public LocalNotificationMessage() 
		{
			
		}
	}
}
