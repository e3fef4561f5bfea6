/*
 * Static entry point that turns serializable objects into JSON, binary or unsafe-binary output and
 * back. Each read call gets a Parser from Parser.GetFactory, loads the input with Deserialize and
 * then pulls the result with To or ToList. Each write call does the same with a Builder:
 * Serialize, followed by ToBytes or ToString. Both objects are disposed by using blocks when the
 * call returns. Version numbers are resolved through GetVersion, which depends on the shared
 * IVersionInfo held in versionInfo.
 */
using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.Serialization
{
    /// <summary>
    /// Defines serializer to operate
    /// </summary>
    public static class Serializer
    {
        /// <summary>
        /// Every version lookup goes through this field. An IVersionInfo therefore has to be
        /// assigned through VersionInfo before Version, GetVersion or any From or To method runs;
        /// otherwise the call throws NullReferenceException.
        /// </summary>
        static IVersionInfo versionInfo;

        /// <summary>
        /// Deserializes an <paramref name="value"/> to type of <typeparamref name="T"/>
        /// </summary>
        public static T From<T>(ContentFormat format, byte[] value, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            // Null or empty input returns default(T), which is null for reference types, without
            // getting a parser.
            if (CollectionUtil.IsNullOrEmpty(value))
                return default(T);

            using (var parser = Parser.GetFactory(format))
            {
                // Deserialize has to run before To, because To reads what Deserialize loaded into
                // the parser.
                parser.Deserialize(GetVersion(version), value, parameters);
                return parser.To<T>();
            }
        }

        /// <summary>
        /// Deserializes an <paramref name="value"/> to type of <typeparamref name="T"/>
        /// </summary>
        public static T From<T>(ContentFormat format, string value, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            if (StringUtil.IsNullOrEmpty(value))
                return default(T);

            using (var parser = Parser.GetFactory(format))
            {
                parser.Deserialize(GetVersion(version), value, parameters);
                return parser.To<T>();
            }
        }

        /// <summary>
        /// Deserializes an <paramref name="value"/> to type of <typeparamref name="T"/>
        /// </summary>
        public static Collection<T> FromToList<T>(ContentFormat format, byte[] value, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            // Unlike From, empty input here gives null rather than an empty collection.
            if (CollectionUtil.IsNullOrEmpty(value))
                return null;

            using (var parser = Parser.GetFactory(format))
            {
                parser.Deserialize(GetVersion(version), value, parameters);
                return parser.ToList<T>();
            }
        }

        /// <summary>
        /// Deserializes an <paramref name="value"/> to type of <typeparamref name="T"/>
        /// </summary>
        public static Collection<T> FromToList<T>(ContentFormat format, string value, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            if (StringUtil.IsNullOrEmpty(value))
                return null;

            using (var parser = Parser.GetFactory(format))
            {
                parser.Deserialize(GetVersion(version), value, parameters);
                return parser.ToList<T>();
            }
        }

        /// <summary>
        /// Deserializes an <paramref name="value"/> to type of <typeparamref name="T"/>
        /// </summary>
        public static T From<T>(ContentFormat format, BinaryStream value, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            // Only a null stream or one of length zero short-circuits. A non-empty stream whose
            // position is already at its end still reaches the parser.
            if (value == null || value.Length == 0)
                return default(T);

            using (var parser = Parser.GetFactory(format))
            {
                parser.Deserialize(GetVersion(version), value, parameters);
                return parser.To<T>();
            }
        }

        /// <summary>
        /// Deserializes from Json
        /// </summary>
        public static T FromJson<T>(string str, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            // Shorthand that fixes the format to Json. Null or empty strings give default(T), as
            // in From.
            return From<T>(ContentFormat.Json, str, version, parameters);
        }

        public static T FromJson<T>(byte[] bytes, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            return From<T>(ContentFormat.Json, bytes, version, parameters);
        }

        public static Collection<T> FromJsonToList<T>(string str, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            return FromToList<T>(ContentFormat.Json, str, version, parameters);
        }

        public static Collection<T> FromJsonToList<T>(byte[] bytes, int version = 0, CustomTable parameters = null) where T : ISerializable, new()
        {
            return FromToList<T>(ContentFormat.Json, bytes, version, parameters);
        }

        /// <summary>
        /// Extension method that serializes with the chosen format's builder and returns the
        /// builder's bytes.
        /// </summary>
        public static byte[] To(this ISerializable value, ContentFormat format, int version = 0, CustomTable parameters = null)
        {
            using (var builder = Builder.GetFactory(format))
            {
                builder.Serialize(GetVersion(version), value, parameters);
                return builder.ToBytes();
            }
        }

        public static string ToString(this ISerializable value)
        {
            return ToString(value, Version, null);
        }

        public static string ToString(this ISerializable value, bool enumAsString)
        {
            if (enumAsString)
            {
                // The enumAsString entry is passed to the builder as a parameter. Without it, the
                // call has no parameters at all.
                return ToString(value, Version, new CustomTable() { { "enumAsString", true } });
            }
            else
            {
                return ToString(value, Version);
            }
        }

        public static string ToString(this ISerializable value, int version, CustomTable parameters = null)
        {
            // Always uses the JSON builder, so the text this returns is JSON.
            using (var builder = Builder.GetFactory(ContentFormat.Json))
            {
                builder.Serialize(GetVersion(version), value, parameters);
                return builder.ToString();
            }
        }

        public static byte[] ToJson(this ISerializable value, int version = 0, CustomTable parameters = null)
        {
            using (var builder = Builder.GetFactory(ContentFormat.Json))
            {
                builder.Serialize(GetVersion(version), value, parameters);
                return builder.ToBytes();
            }
        }

        public static byte[] ToBinary(this ISerializable value, int version = 0, CustomTable parameters = null)
        {
            using (var builder = Builder.GetFactory(ContentFormat.Binary))
            {
                builder.Serialize(GetVersion(version), value, parameters);
                return builder.ToBytes();
            }
        }

        public static byte[] ToUnsafeBinary(this ISerializable value, int version = 0, CustomTable parameters = null)
        {
            // Parser.GetFactory has no case for UnsafeBinary and throws NotSupportedException for
            // it, so this output cannot be read back through Serializer.From.
            using (var builder = Builder.GetFactory(ContentFormat.UnsafeBinary))
            {
                builder.Serialize(GetVersion(version), value, parameters);
                return builder.ToBytes();
            }
        }

        /// <summary>
        /// Gets the actual version
        /// </summary>
        public static int Version
        {
            // Asks versionInfo on every access; nothing is cached here.
            get { return versionInfo.GetCurrentVersion(); }
        }

        /// <summary>
        /// Gets or sets the current version setup
        /// </summary>
        public static IVersionInfo VersionInfo
        {
            get { return versionInfo; }
            set { versionInfo = value; }
        }

        public static int GetVersion(int version)
        {
            // Zero or a negative value means the current version. For example, GetVersion(0)
            // returns versionInfo.GetCurrentVersion() and GetVersion(3) returns 3.
            return version <= 0 ? versionInfo.GetCurrentVersion() : version;
        }
    }
}
