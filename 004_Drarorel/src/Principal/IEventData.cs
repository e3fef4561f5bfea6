using Drarorel.Serialization;

namespace Drarorel.Principal
{
    /// <summary>
    /// Payload of a server event; the event's type id tells which class reads it.
    /// </summary>
    public interface IEventData : ISerializable
    {
    }
}
