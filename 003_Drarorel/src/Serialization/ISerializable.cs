/*
 * Objects that write themselves to a Builder and read themselves back from a Parser.
 */
using Drarorel.Utilities;

namespace Drarorel.Serialization
{
    public interface ISerializable
    {
        void Serialize(Builder builder);
        void Deserialize(Parser parser);
    }
}
