/*
 * While active, this local notification yields one message, scheduled inTimeMs milliseconds after
 * its messages are requested; quiet time starts disabled.
 */
using Drarorel.Framework;

namespace Drarorel.ClientSDK.Notifications
{
    public class LocalNotificationInTimeFromPause : ILocalNotification
    {
        private string title;
        private string message;
        private long inTimeMs;

        public LocalNotificationInTimeFromPause(string title, string message, long inTimeMs)
        {
            IsActive = true;
            IsQuietTimeEnabled = false;
            this.title = title;
            this.message = message;
            this.inTimeMs = inTimeMs;
        }

        public bool IsActive { get; set; }
        public bool IsQuietTimeEnabled { get; set; }

        public System.Collections.Generic.List<LocalNotificationMessage> GetMessages()
        {
            // Inactive notifications return null, not an empty list.
            if (!IsActive)
                return null;

            var messageList = new System.Collections.Generic.List<LocalNotificationMessage>();

            // A null title becomes an empty string and stays that way in the field; the message is
            // passed through unchanged.
            if (title == null)
                title = string.Empty;

            // The time is taken on each call, so inTimeMs 60000 schedules the message one minute
            // after GetMessages runs, in UTC.
            var notifyTime = System.DateTime.UtcNow.AddMilliseconds(inTimeMs);

            AddMessageToList(messageList, title, message, notifyTime);

            return messageList;
        }

        private void AddMessageToList(System.Collections.Generic.List<LocalNotificationMessage> messageList, string title, string message, System.DateTime notifyTime)
        {
            LocalNotificationMessage notificationMessage = new LocalNotificationMessage
            {
                Title = title,
                Message = message,
                NotifyTime = notifyTime
            };

            messageList.Add(notificationMessage);
        }
    }
}
