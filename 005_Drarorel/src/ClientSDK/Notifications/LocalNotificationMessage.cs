/*
 * Plain data holder for a local notification's title, message text and notify time, which is
 * passed to IProvider.ScheduleLocalNotification.
 */
using System;

namespace Drarorel.ClientSDK.Notifications
{
    public sealed class LocalNotificationMessage
    {
		public LocalNotificationMessage()
        {
        }

        public string Title
        {
            get;
            set;
        }

		public string Message
		{
			get;
			set;
		}

		public DateTime NotifyTime
		{
			get;
			set;
		}
    }
}
