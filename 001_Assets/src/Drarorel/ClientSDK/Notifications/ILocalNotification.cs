using System.Collections.Generic;

namespace Drarorel.ClientSDK.Notifications
{
    /// <summary>
    /// A local notification to schedule: the messages it wants shown and whether they must keep
    /// out of the quiet hours.
    /// </summary>
    public interface ILocalNotification
    {
        bool IsQuietTimeEnabled { get; set; }

        /// <summary>
        /// The messages to schedule, or null when there is nothing to show.
        /// </summary>
        List<LocalNotificationMessage> GetMessages();
    }
}
