/*
 * Plain data holder for one local notification: title and message text, plus the time it should
 * fire, which the scheduling code may move forward before use.
 */
using System;

namespace Drarorel.SDK.Providers.Notifications.Local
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
