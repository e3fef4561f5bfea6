/*
 * Key-value store addressed by section and key: typed Add overloads write values, typed getters
 * read them with a caller-supplied default, Remove drops a key or a section, and
 * IPersistedStorageAccess storages can be registered and looked up by section.
 */
using Drarorel.Data.Persisted;
using Drarorel.Serialization;
using System;

namespace Drarorel.Providers.Models {

    public interface IPersistedStorageAccessProvider {
        bool HasKey(string section, string key);

        void Add(string section, string key, ISerializable value);
        void Add(string section, string key, Enum value);
        void Add(string section, string key, byte value);
        void Add(string section, string key, short value);
        void Add(string section, string key, int value);
        void Add(string section, string key, long value);
        void Add(string section, string key, string value);
        void Add(string section, string key, bool value);

        bool Remove(string section, string key);
        bool Remove(string section);

        /// <summary>
        /// The new() constraint lets an implementation construct a T before filling it from
        /// storage.
        /// </summary>
        T GetValue<T>(string section, string key, T defaultValue) where T : ISerializable, new();

        /// <summary>
        /// GetEnum is the only getter here that takes no default value.
        /// </summary>
        TEnum GetEnum<TEnum>(string section, string key);
        byte GetByte(string section, string key, byte defaultValue);
        short GetInt16(string section, string key, short defaultValue);
        int GetInt32(string section, string key, int defaultValue);
        long GetInt64(string section, string key, long defaultValue);
        string GetString(string section, string key, string defaultValue);
        bool GetBoolean(string section, string key, bool defaultValue);

        void AddStorage(IPersistedStorageAccess storage, bool replaceIfExists);
        /// <summary>
        /// The class constraint allows null as a result.
        /// </summary>
        TStorage FindStorage<TStorage>(string section) where TStorage : class, IPersistedStorageAccess;
        void RemoveStorages();

        void ClearData();
    }
}
