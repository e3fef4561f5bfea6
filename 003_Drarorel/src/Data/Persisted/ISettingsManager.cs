/*
 * Contract for a settings manager that stores values by section and key in providers registered
 * against a ProviderTypes slot. Each call names the provider to act on. Values are added as
 * serializable objects, enums or primitives, and are read back with a default supplied by the
 * caller. HasValue, Remove and Clear each act on one provider.
 */
using System;
using System.Runtime.CompilerServices;
using Drarorel.Serialization;

namespace Drarorel.Data.Persisted
{
    public enum ProviderTypes : byte
    {
        Local,
        Remote,
        Cloud,
        PlayerPrefs,
        User,
        Main,
        SystemOnly,
        /// <summary>
        /// Count follows the last real provider kind, so its value is the number of kinds before
        /// it: seven, with Local at 0 and SystemOnly at 6.
        /// </summary>
        Count
    }

    public interface ISettingsManager
    {
        bool IsReady();

        void RegisterProvider(ProviderTypes providerType, ISettingsProvider provider);

        void Clear(ProviderTypes providerType);

        bool HasValue(ProviderTypes providerType, string section, string key);

        void Add(ProviderTypes providerType, string section, string key, ISerializable value);

        void Add(ProviderTypes providerType, string section, string key, Enum value);

        void Add(ProviderTypes providerType, string section, string key, byte value);

        void Add(ProviderTypes providerType, string section, string key, short value);

        void Add(ProviderTypes providerType, string section, string key, int value);

        void Add(ProviderTypes providerType, string section, string key, long value);

        void Add(ProviderTypes providerType, string section, string key, string value);

        void Add(ProviderTypes providerType, string section, string key, bool value);

        void Remove(ProviderTypes providerType, string section, string key);

        /// <summary>
        /// Reading a serializable value needs a parameterless constructor. The provider-level
        /// GetValue has the same constraint but also takes a protocol version.
        /// </summary>
        T GetValue<T>(ProviderTypes providerType, string section, string key, T defaultValue) where T : ISerializable, new();

        /// <summary>
        /// The manager's GetEnum takes a default value; the provider's GetEnum does not.
        /// </summary>
        T GetEnum<T>(ProviderTypes providerType, string section, string key, T defaultValue);

        byte GetByte(ProviderTypes providerType, string section, string key, byte defaultValue);

        short GetInt16(ProviderTypes providerType, string section, string key, short defaultValue);

        int GetInt32(ProviderTypes providerType, string section, string key, int defaultValue);

        long GetInt64(ProviderTypes providerType, string section, string key, long defaultValue);

        string GetString(ProviderTypes providerType, string section, string key, string defaultValue);

        bool GetBoolean(ProviderTypes providerType, string section, string key, bool defaultValue);
    }
}
