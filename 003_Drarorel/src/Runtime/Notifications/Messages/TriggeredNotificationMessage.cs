/*
 * Adds nothing to NotificationMessage beyond a parameterless constructor.
 */
using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications.Messages
{
	public class TriggeredNotificationMessage : NotificationMessage
    {
        public TriggeredNotificationMessage()
    	{
    		
    	}
	}
}
