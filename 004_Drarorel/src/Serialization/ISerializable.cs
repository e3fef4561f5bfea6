/*
 * Serialization contract over a Builder and a Parser, a DeserializeHandler mapping a result and a
 * Parser to a value, and IVersionInfo with version numbers.
 */
namespace Drarorel.Serialization {

    public delegate TValue DeserializeHandler<in TResult, out TValue>(TResult result, Parser parser);

    public interface ISerializable {
        void Serialize(Builder builder);
        void Deserialize(Parser parser);
    }

    public interface IVersionInfo {
        int[] GetVersions();
        int GetCurrentVersion();
    }
}
