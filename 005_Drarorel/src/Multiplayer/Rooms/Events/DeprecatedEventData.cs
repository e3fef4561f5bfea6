/*
 * Empty room event payload: Serialize writes nothing and Deserialize reads nothing, so only the
 * message type sets it apart.
 */
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Events
{
    public class DeprecatedEventData : Serializable
    {
        public DeprecatedEventData()
        {
        }

        public override void Serialize(Builder builder)
        {
        }

        public override void Deserialize(Parser parser)
        {
        }
    }
}
