#region Using Directives

using System;
using System.Collections.Generic;

using Drarorel.Collections;
using Drarorel.Data.Persisted;
using Drarorel.Context;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Runtime.Models;
using Drarorel.Providers;
using Drarorel.Providers.Models;
using Drarorel.SDK.Data.Persisted;
using Drarorel.SDK.Runtime;
using Drarorel.Serialization;
using Drarorel.Utilities;

#endregion

namespace Drarorel.SDK.Providers.PersistedStorage
{
    /// <summary>
    /// A <see cref="PersistedStorageAccessProvider"/> class provides access to storages.
    /// </summary>
    [Provider(true, "PersistedStorage", "Default", ProviderForceInitializationType.UnityEngine)]
    [ProviderRegistration(typeof(PersistedStorageAccessProvider), typeof(IPersistedStorageAccessProvider))]
    public class PersistedStorageAccessProvider : ProviderBase<PersistedStorageAccessProviderSettings>, IPersistedStorageAccessProvider
    {
        #region Private Constants
        /// <summary>
        /// Name under which a storage with an empty or null section is registered, and the shared
        /// section that the typed getters migrate older values out of.
        /// </summary>
        internal const string DEFAULT_SECTION = "LocalSettings";
        #endregion
        #region Private Fields
        /// <summary>
        /// One storage per section name; a missing section gets a new LocalPersistedStorage the
        /// first time it is looked up through the private FindStorage.
        /// </summary>
        private SyncTable<string, IPersistedStorageAccess> storages;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PersistedStorageAccessProvider"/> class.
        /// </summary>
        public PersistedStorageAccessProvider()
        {
            storages = new SyncTable<string, IPersistedStorageAccess>();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Builds the global locator entry for this provider, with one default mapping from the
        /// game cache storage to the platform's resources path in its local settings.
        /// </summary>
        internal static ProviderLocatorContext CreateLocatorContext()
        {
            return new ProviderLocatorContext(LocatorMode.Global, delegate { return new PersistedStorageAccessProvider(); }, null)
            {
                providerType = typeof(PersistedStorageAccessProvider), 
                localSettings = new CustomTable
                {
                    { 
                        "storageToResourcesMap", new CustomTable
                        {
                            {"SDK_Cache" + "." + "game", GameEnvironment.GetGameResourcesPath(GameEnvironment.GetCurrentDrarorelPlatformId())}
                        }
                    }
                },
                section = "PersistedStorage", 
                interfaceTypes = new Collection<Type>
                {
                    typeof(IPersistedStorageAccessProvider)
                }, aliasTypes = new Collection<Type>
                {
                    typeof(PersistedStorageAccessProvider)
                }
            };
        }

        /// <summary>
        /// Called when the provider was initialized.
        /// </summary>
        protected override void OnInit()
        {
        }

        /// <summary>
        /// Value indicating whether has a value with the provided key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <returns>Value indicating whether has a value with the provided key.</returns>
        public bool HasKey(string section, string key)
        {
            // FindStorage creates and registers a storage for an unknown section, so even a key
            // check leaves a new empty section behind.
            return FindStorage(section).HasKey(section, key);
        }

        /// <summary>
        /// Adds a serializable value of the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The value to add.</param>
        public void Add(string section, string key, ISerializable value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Adds an <paramref name="value"/> with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The <see cref="Enum"/> value to add.</param>
        public void Add(string section, string key, Enum value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Adds an <paramref name="value"/> with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The <see cref="byte"/> value to add.</param>
        public void Add(string section, string key, byte value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Adds an <paramref name="value"/> with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The <see cref="Int16"/> value to add.</param>
        public void Add(string section, string key, Int16 value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Adds an <paramref name="value"/> with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The <see cref="int"/> value to add.</param>
        public void Add(string section, string key, int value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Adds an <paramref name="value"/> with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The <see cref="long"/> value to add.</param>
        public void Add(string section, string key, long value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Adds an <paramref name="value"/> with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The string <see cref="string"/> value to add.</param>
        public void Add(string section, string key, string value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Adds an <paramref name="value"/> with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="value">The <see cref="bool"/> value to add.</param>
        public void Add(string section, string key, bool value)
        {
            FindStorage(section).Add(section, key, value);
        }

        /// <summary>
        /// Removes the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <returns>Value indicating whether removed a value with the provided key.</returns>
        public bool Remove(string section, string key)
        {
            // Unlike the reads and adds, removal never creates a storage; an unknown section
            // returns false.
            section = StringUtil.Empty(section, DEFAULT_SECTION, false);
            IPersistedStorageAccess storage;
            return (storage = storages.GetValue(section)) != null ? storage.Remove(section, key) : false;
        }

        /// <summary>
        /// Removes the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <returns>Value indicating whether removed a value with the provided key.</returns>
        public bool Remove(string section)
        {
            // An empty or null section maps to the default section, so Remove(null) removes the
            // whole default section.
            section = StringUtil.Empty(section, DEFAULT_SECTION, false);
            IPersistedStorageAccess storage;
            return (storage = storages.GetValue(section)) != null ? storage.Remove(section) : false;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <typeparam name="T">The serializable value type.</typeparam>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="defaultValue">The <paramref name="defaultValue"/> default value if no key was found.</param>
        /// <returns>The value with the specified key.</returns>
        public T GetValue<T>(string section, string key, T defaultValue)
            where T : ISerializable, new()
        {
            // Values written before a section had its own storage may still sit in the default
            // storage; they are moved on first read. Example: a key in "LocalSettings" read
            // through section "Audio" is copied to "Audio" and then deleted from "LocalSettings".
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            T value;
            // The identity check skips migration when the section is the default one itself,
            // because otherwise the value would be added and then removed from the same storage.
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetValue<T>(section, key, defaultValue);
                // Add runs before Remove so the value survives if Remove throws; after a
                // successful move, later reads take the else branch.
                storage.Add(section, key, value);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetValue<T>(section, key, defaultValue);
            return value;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <returns>The value with the specified key.</returns>
        public TEnum GetEnum<TEnum>(string section, string key)
        {
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            TEnum value;
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetEnum<TEnum>(section, key);
                // The as-cast gives null when TEnum is not an enum type, so a null value is
                // written to the section storage.
                storage.Add(section, key, value as Enum);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetEnum<TEnum>(section, key);
            return value;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="defaultValue">The <paramref name="defaultValue"/> default value if no key was found.</param>
        /// <returns>The value with the specified key.</returns>
        public byte GetByte(string section, string key, byte defaultValue)
        {
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            byte value;
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetByte(section, key, defaultValue);
                storage.Add(section, key, value);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetByte(section, key, defaultValue);
            return value;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="defaultValue">The <paramref name="defaultValue"/> default value if no key was found.</param>
        /// <returns>The value with the specified key.</returns>
        public Int16 GetInt16(string section, string key, Int16 defaultValue)
        {
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            Int16 value;
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetInt16(section, key, defaultValue);
                storage.Add(section, key, value);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetInt16(section, key, defaultValue);
            return value;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="defaultValue">The <paramref name="defaultValue"/> default value if no key was found.</param>
        /// <returns>The value with the specified key.</returns>
        public int GetInt32(string section, string key, int defaultValue)
        {
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            int value;
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetInt32(section, key, defaultValue);
                storage.Add(section, key, value);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetInt32(section, key, defaultValue);
            return value;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="defaultValue">The <paramref name="defaultValue"/> default value if no key was found.</param>
        /// <returns>The value with the specified key.</returns>
        public long GetInt64(string section, string key, long defaultValue)
        {
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            long value;
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetInt64(section, key, defaultValue);
                storage.Add(section, key, value);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetInt64(section, key, defaultValue);
            return value;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="defaultValue">The <paramref name="defaultValue"/> default value if no key was found.</param>
        /// <returns>The value with the specified key.</returns>
        public string GetString(string section, string key, string defaultValue)
        {
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            string value;
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetString(section, key, defaultValue);
                storage.Add(section, key, value);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetString(section, key, defaultValue);
            return value;
        }

        /// <summary>
        /// Gets the value with the specified key.
        /// </summary>
        /// <param name="section">The section to use.</param>
        /// <param name="key">The key to use.</param>
        /// <param name="defaultValue">The <paramref name="defaultValue"/> default value if no key was found.</param>
        /// <returns>The value with the specified key.</returns>
        public bool GetBoolean(string section, string key, bool defaultValue)
        {
            IPersistedStorageAccess storage = FindStorage(section), defaultStorage = storages.GetValue(DEFAULT_SECTION);
            bool value;
            if (defaultStorage != null && defaultStorage != storage && defaultStorage.HasKey(section, key))
            {
                value = defaultStorage.GetBoolean(section, key, defaultValue);
                storage.Add(section, key, value);
                defaultStorage.Remove(section, key);
            }
            else value = storage.GetBoolean(section, key, defaultValue);
            return value;
        }

        /// <summary>
        /// Adds a data storage key/value collection.
        /// </summary>
        /// <param name="storage">The collection to add.</param>
        /// <param name="replaceIfExists">Value indicating whether should replace the storage instance if a storage with the same key was found.</param>
        public void AddStorage(IPersistedStorageAccess storage, bool replaceIfExists)
        {
            try
            {
                // The storage is loaded before it is registered, so a reader that finds it in the
                // table sees data that has already been loaded.
                if (DebugEnabled) Logger.WriteDebug("PersistedStorage.Load." + storage.Section, "Loading data storage section '" + storage.Section + "' from path " + storage.PersistedPath);
                storage.Load();
                // A load failure is logged and not rethrown, so the storage is still registered,
                // possibly empty and without SaveInterval applied.
                storage.SaveInterval = settings.SaveInterval;
            }
            catch (Exception e) { Logger.WriteError(e, "PersistedStorage.Load." + storage.Section); }
            { // add to "in-memory" storage
                string key = StringUtil.Empty(storage.Section, DEFAULT_SECTION, false);
                // If the section already exists and replaceIfExists is false, the new storage's
                // data is merged into the existing one. The new instance is still registered with
                // ContextContainer below.
                if (!storages.TryGetValue(key, out IPersistedStorageAccess s) || replaceIfExists) storages.Add(key, storage);
                else s.Merge(storage);
                ContextContainer.Register(storage, 100);
            }
        }

        /// <summary>
        /// Finds a storage with the specified section name.
        /// </summary>
        /// <param name="section">The section name to search for.</param>
        /// <returns>The storage with the specified section name.</returns>
        public TStorage FindStorage<TStorage>(string section) where TStorage : class, IPersistedStorageAccess
        {
            // Unlike the private FindStorage, this looks up the exact section name without the
            // default fallback or creation; it returns null when the section is empty, unknown or
            // of a different type.
            return string.IsNullOrEmpty(section) ? null : storages.GetValue(section) as TStorage;
        }

        /// <summary>
        /// Clears the content of the storages.
        /// </summary>
        public void ClearData()
        {
            // Clears each storage's contents but keeps them registered; RemoveStorages drops the
            // storages from the table instead.
            if (CollectionUtil.IsNullOrEmpty(storages)) return;
            foreach (KeyValuePair<string, IPersistedStorageAccess> keyValuePair in storages) keyValuePair.Value.Clear();
        }

        /// <summary>
        /// Clears all stored data in memory.
        /// </summary>
        public void RemoveStorages()
        {
            // Drops only the in-memory table; any data already persisted is not cleared here.
            storages.Clear();
        }

        /// <summary>
        /// Finds a storage with the specified section name.
        /// </summary>
        /// <param name="section">The section name to search for.</param>
        /// <returns>The storage with the specified section name.</returns>
        private IPersistedStorageAccess FindStorage(string section)
        {
            // An empty or null section maps to DEFAULT_SECTION, so every caller that passes none
            // shares one storage.
            section = StringUtil.Empty(section, DEFAULT_SECTION, false);
            if (storages.TryGetValue(section, out IPersistedStorageAccess storage)) return storage;
            var newStorage = new LocalPersistedStorage(GameEnvironment.CurrentGameServerType, section);
            storage = newStorage;
            // AddStorage with replaceIfExists false loads the new storage from its persisted path,
            // so an existing section file is read back in.
            AddStorage(newStorage, false);
            return storage;
        }
        #endregion
    }
}
