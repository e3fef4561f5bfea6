/*
 * Exposes local notification messages as a list, plus a settable quiet-time flag.
 */
using System.Collections.Generic;

namespace Drarorel.SDK.Providers.Notifications.Local
{
	public interface ILocalNotification
	{
		bool IsQuietTimeEnabled { get; set; }
		List<LocalNotificationMessage> GetMessages();
	}
}
