/*
 * A NotificationMessage subtype with no members beyond a parameterless constructor.
 */
using Drarorel.Runtime.Messages;
using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications.Messages
{
	public class ScheduledNotificationMessage : NotificationMessage
	{
		public ScheduledNotificationMessage() 
		{
			
		}
	}
}
