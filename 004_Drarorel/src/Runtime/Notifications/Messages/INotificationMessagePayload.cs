using Drarorel.Serialization;

namespace Drarorel.Runtime.Notifications.Messages
{
    /// <summary>
    /// The payload of a notification message, read by the type registered for its action.
    /// </summary>
    public interface INotificationMessagePayload : ISerializable
    {
    }
}
