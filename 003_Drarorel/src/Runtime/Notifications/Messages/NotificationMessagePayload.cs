/*
 * A payload that writes and reads nothing; the locator uses it as the payload type for scheduled
 * and local notifications.
 */
using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications.Messages
{
	public class NotificationMessagePayload : ISerializable, INotificationMessagePayload
    {
        public NotificationMessagePayload()
        {
        }

		public void Serialize(Builder builder)
		{
		}
		
		public void Deserialize(Parser parser)
		{
		}
    }
}
