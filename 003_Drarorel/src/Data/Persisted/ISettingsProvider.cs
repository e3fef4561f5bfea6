/*
 * Contract for one settings store. It is itself a context, so it has a timer. It loads with a
 * completion callback and reports whether it is ready. It keeps untyped values by section and key,
 * and its typed getters fall back to defaults supplied by the caller.
 */
using System;
using System.Runtime.CompilerServices;
using Drarorel.Context;
using Drarorel.Serialization;

namespace Drarorel.Data.Persisted
{
    public interface ISettingsProvider : IContext
    {
        bool IsReady { get; }

        void Load(Action onDone);

        bool HasKey(string section, string key);

        void Clear();

        void Add(string section, string key, object value);

        bool Remove(string section, string key);

        /// <summary>
        /// This is the only getter that takes a protocol version, which it uses when reading
        /// serialized objects.
        /// </summary>
        T GetValue<T>(int protocolVersion, string section, string key, T defaultValue) where T : ISerializable, new();

        /// <summary>
        /// Unlike the other getters, this one takes no default value.
        /// </summary>
        TEnum GetEnum<TEnum>(string section, string key);

        byte GetByte(string section, string key, byte defaultValue);

        short GetInt16(string section, string key, short defaultValue);

        int GetInt32(string section, string key, int defaultValue);

        long GetInt64(string section, string key, long defaultValue);

        string GetString(string section, string key, string defaultValue);

        bool GetBoolean(string section, string key, bool defaultValue);
    }
}
