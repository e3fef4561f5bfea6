namespace Drarorel.Multiplayer.Storages
{
    using Drarorel.Collections;
    using Drarorel.Multiplayer.Storages.Services;
    using Drarorel.Runtime;
    using Drarorel.Serialization;
    using Drarorel.Utilities;

    using System;

    /// <summary>
    /// Helpers that store and load serialized objects through the storage service.
    /// </summary>
    public static class StorageHelper
    {
        /// <summary>
        /// Gets the hash of the specified section and key.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        public static string ToHash(string section, string key)
        {
            // Joins section and key with '|' and then Base64-encodes the result, for example "a"
            // and "b" become the Base64 of "a|b".
            return Convert.ToBase64String(("" + section + '|' + key).ToBytes());
        }

        public static string FromHash(string hash, out string section)
        {
            // Splits on every '|', so a section or key that itself contains '|' is not restored
            // intact. A hash without any '|' throws on strs[1].
            string[] strs = StringUtil.ToString(Convert.FromBase64String(hash)).Split('|');
            section = strs[0];
            return strs[1];
        }

        /// <summary>
        /// Saves the specified section.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <param name="version">The version.</param>
        public static void Save(string section, string key, ISerializable value, int version = 0)
        {
            // Gzip is switched off because the payload is already compressed with Compress; Load
            // switches it off the same way.
            using(var service = ServiceProvider.Get<IStorageService>())
            {
                service.Headers.GZipEnabled = false;

                // The value is turned into JSON, then compressed, then stored together with the
                // version it was written at.
                service.Save(section, key, new Binary(Serializer.ToJson(value, version, null).Compress(false), version));
            }
        }

        /// <summary>
        /// Loads the specified section.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        public static Binary Load(string section, string key)
        {
            using(var service = ServiceProvider.Get<IStorageService>())
            {
                service.Headers.GZipEnabled = false;

                return service.Load(section, key);
            }
        }

        /// <summary>
        /// Loads the specified section.
        /// </summary>
        /// <param name="section">The section.</param>
        /// <param name="key">The key.</param>
        public static T Load<T>(string section, string key)
            where T : ISerializable, new()
        {
            Binary binary = Load(section, key);

            // Reverses Save: the payload is decompressed and the JSON read using the version that
            // was stored with it.
            return Serializer.FromJson<T>(binary.Value.Decompress(false), binary.Version, null);
        }
    }
}
