/*
 * Implements IEventData directly and has no fields, so Serialize and Deserialize write and read
 * nothing; unlike the class above, it does not derive from Serializable.
 */
using Drarorel.Serialization;
using Drarorel.Principal;

namespace Drarorel.Multiplayer.Channels.Events
{
    public class ApplicationModifiedEventData : IEventData
    {
        public ApplicationModifiedEventData()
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
