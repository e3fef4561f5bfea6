/*
 * A class with only an empty parameterless constructor and no other members.
 */
using Drarorel.Runtime.Notifications.Messages;

namespace Drarorel.Runtime.Notifications
{
	public class NotificationConsumerBase
	{
	    public NotificationConsumerBase()
        {
	    }
	}
}
