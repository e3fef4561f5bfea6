using System;
using System.Collections.Generic;

using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Context;
using Drarorel.Diagnostics;


namespace Drarorel.Data.Persisted
{
    /// <summary>
    /// Local serilized for data needs of the game
    /// </summary>
    public abstract class PersistedStorageBase : IPersistedStorageAccess, IContext
	{
        /// <summary>
        /// A single lock object guards the data table and all load and save calls.
        /// </summary>
        protected object root = new Object();

        /// <summary>
        /// Get the storage section name
        /// </summary>
        public string Section
        {
            get { return section; }
        }
        private string section;

        /// <summary>
        /// hold all the key-value structured data(for caching stuff like notifications)
        /// </summary>
        protected CustomTable data;
        /// <summary>
        /// if we changed something, this is true - should be examined by saving mechanisms
        /// </summary>
        protected bool dataDirty;

        private bool loading;
        private bool loaded;

        /// <summary>
        /// Get if the <see cref="PersistedStorageBase"/> is ready to provide data
        /// </summary>
        public bool IsReady
        {
            get { return loaded; }
        }

        /// <summary>
        /// the path to be used for persistence- concrete classes will choose the proper usage
        /// </summary>
        protected string persistedPath;
        public string PersistedPath { get { return persistedPath; } }

        /// <summary>
        /// If value is <see cref="TimeSpan.Zero"/> persistance write operation will start immediately
        /// </summary>
        public TimeSpan SaveInterval
        {
            get { return saveInterval; }
            set { saveInterval = value; }
        }
        private TimeSpan saveInterval;



        public PersistedStorageBase(string section)
        {
            data = new CustomTable();

            this.section = section;
        }


        public virtual string Name { get { return "StorageSettingsProvider"; } }
        public bool TimerEnabled { get { return true; } }
        public int TimerIntervalMilis { get { return 1000; } }


        /// <summary>
        /// The concrete class deals with the platform-specific way of saving the data
        /// </summary>
        protected abstract void SaveData();

        /// <summary>
        /// The concrete class deals with the platform-specific way of loading the data
        /// </summary>
        protected abstract void LoadData();

        public void Load()
        {
            lock (root)
            {
                // A call made while loading is already in progress returns at once. Because of the
                // lock it can only come from the same thread, through LoadData.
                if (loading)
                {
                    return;
                }

                loading = true;
                try
                {
                    LoadData();
                }
                finally
                {
                    loading = false;
                    // Marked loaded even when LoadData throws, so IsReady becomes true after a
                    // failed load as well.
                    loaded = true;
                }
            }
        }
        public void Save()
        {
            lock (root)
            {
                SaveData();
            }
        }


		public void OnTimer ()
		{
			CheckSave ();
		}


        private void CheckSave()
        {
            if (dataDirty)
            {
                // The flag is cleared before saving, so if Save throws the change is not retried
                // on the next tick.
                dataDirty = false;
                Save();
            }
        }




        /// <summary>
        /// Add a SerializableBase class value to a specific key
        /// </summary>
        public void Add(string section, string key, ISerializable value)
        {
            lock (root)
            {
                this.AddValue(section, key, value);

                // now we must save along this value object the protocol version used for serialization
                // when deserializing, we use the Protocol version saved at add and not the once used
                // for serialization- this guarantees stability !!
                this.AddValue(section, "PV" + key, ContextContainer.CommunicatorSettings.ProtocolVersion);
            }
        }

        /// <summary>
        /// Add an enum data type to the persisted storage at a specific section-key position
        /// </summary>
        public void Add(string section, string key, Enum value)
        {
            this.AddValue(section, key, value);
        }

        /// <summary>
        /// Add a byte value to a specific key
        /// </summary>
        public void Add(string section, string key, byte value)
        {
            this.AddValue(section, key, value);
        }

        /// <summary>
        /// Add a short value to a specific key
        /// </summary>
        public void Add(string section, string key, short value)
        {
            this.AddValue(section, key, value);
        }

        /// <summary>
        /// Add an Integer value to a specific key
        /// </summary>
        public void Add(string section, string key, int value)
        {
            this.AddValue(section, key, value);
        }

        /// <summary>
        /// Add a Long value to a specific key
        /// </summary>
        public void Add(string section, string key, long value)
        {
            this.AddValue(section, key, value);
        }

        /// <summary>
        /// Add a String value to a specific key
        /// </summary>
        public void Add(string section, string key, string value)
        {
            this.AddValue(section, key, value);
        }
		/// <summary>
		///  Add a bool value to a specific key
		/// </summary>
		public void Add (string section, string key, bool value)
		{
			this.AddValue (section, key, value);
		}

        /// <summary>
        /// Remove a specific 'section - key' combination from the persisted data structure
        /// </summary>
        /// <returns>true if section was found and removed, false otherwise</returns>
        public bool Remove(string section, string key)
        {
            lock (root)
            {
                // Removes the version entry and the value together; the result is true when either
                // one was present.
                bool dirty = data.Remove(GetSectionKey(section, "PV" + key));
                dirty |= data.Remove(GetSectionKey(section, key));
                if (TimeSpan.Zero.Equals(saveInterval))
                {
                    Save();
                }
                else
                {
                    dataDirty |= dirty;
                }

                return dirty;
            }
        }

        /// <summary>
        /// Remove all the entries associated to a specific bucket within the persisted storage
        /// </summary>
        /// <returns>true if section was found and removed, false otherwise</returns>
        public bool Remove(string section)
        {
            lock (root)
            {
                string sectionKey = GetSectionKey(section, string.Empty);
                bool removed = false;
                List<string> removeKeys = new List<string>();
                foreach (var kvp in data)
                {
                    // The prefix comes from GetSectionKey with an empty key. With the base
                    // implementation it is empty, so every entry matches and the whole table is
                    // cleared.
                    if (kvp.Key.StartsWith(sectionKey))
                    {
                        removed = true;
                        removeKeys.Add(kvp.Key);
                    }
                }
                foreach (string key in removeKeys)
                {
                    data.Remove(key);
                }
                if (TimeSpan.Zero.Equals(saveInterval))
                {
                    Save();
                }
                else
                {
                    dataDirty |= removed;
                }
                return removed;
            }
        }

        /// <summary>
        ///  get a serializable object value from a specific key
        /// </summary>
        public T GetValue<T>(string section, string key, T defaultValue) where T : ISerializable, new()
        {
            // This read is locked, like GetString and HasKey.
            lock (root)
            {
                var rawObject = data.GetValue(GetSectionKey(section, key));
                if (rawObject == null)
                {
                    return defaultValue;
                }

                // A stored value may be a live object or, after loading, a JSON string; only the
                // string form is deserialized.
                if (rawObject is T)
                {
                    // first time - not deserialized yet
                    return (T)rawObject;
                }
                else
                {
                    // get the protocol version used
                    int protocolVersion = GetInt32(section, "PV" + key, -1);
                    // -1 means no version was stored, and the current protocol version is used
                    // instead.
                    if (protocolVersion == -1)
                    {
                        Logger.WriteWarning("BaseSettingsProvider", "Cache item without ProtocolVersion: " + section + " / " + key);

                        // fallback on the protocol version of current serializer
                        protocolVersion = ContextContainer.CommunicatorSettings.ProtocolVersion;
                    }

                    // we have a string - for a serializableItem
                    T tempValue = Serializer.FromJson<T>(rawObject.ToString(), protocolVersion);
                    if (tempValue == null)
                    {
                        return defaultValue;
                    }

                    // store the deserialized object once
                    data.Add(GetSectionKey(section,key), tempValue);
                    return tempValue;
                }
            }
        }

        /// <summary>
        /// get an enum value given the prior converted underlying type
        /// </summary>
        public TEnum GetEnum<TEnum>(string section, string key)
        {
            return data.GetEnum<TEnum>(GetSectionKey(section, key));
        }


        /// <summary>
        /// get a byte value from a specific key
        /// </summary>
        public byte GetByte(string section, string key, byte defaultValue)
        {
            string lookupKey = GetSectionKey(section, key);
            // Checks for the key first, so a missing entry gives the caller's default.
            return data.ContainsKey(lookupKey) ? data.GetByte(lookupKey) : defaultValue;
        }

        /// <summary>
        /// get a short value from a specific key
        /// </summary>
        public short GetInt16(string section, string key, short defaultValue)
        {
            return data.GetInt16(GetSectionKey(section, key), defaultValue);
        }

        /// <summary>
        /// get an integer value from a specific key
        /// </summary>
        public int GetInt32(string section, string key, int defaultValue)
        {
            return data.GetInt32(GetSectionKey(section, key), defaultValue);
        }

        /// <summary>
        /// get a long value from a specific key
        /// </summary>
        public long GetInt64(string section, string key, long defaultValue)
        {
            return data.GetInt64(GetSectionKey(section, key), defaultValue);
        }

        /// <summary>
        /// get a string value from a specific key
        /// </summary>
        public string GetString(string section, string key, string defaultValue)
        {
            string lookupKey = GetSectionKey(section, key);
            lock (root)
            {
                object tempValue;
                if (data.TryGetValue(lookupKey, out tempValue))
                {
                    // A key that exists with a null value returns null, not the default.
                    return tempValue == null ? null : tempValue.ToString();
                }
                return defaultValue;
            }
        }

        /// <summary>
        /// get a boolean value from a specific key
        /// </summary>
        public bool GetBoolean(string section, string key, bool defaultValue)
        {
            return data.GetBoolean(GetSectionKey(section, key), defaultValue);
        }


        /// <summary>
        /// return true if the caching system contains a specific 'section-key' combination
        /// </summary>
        public bool HasKey(string section, string key)
        {
            lock (root)
            {
                string lookupKey = GetSectionKey(section, key);
                return data.ContainsKey(lookupKey);
            }
        }
        public void Clear()
        {
            lock (root)
            {
                data.Clear();
                // Saves right away whatever SaveInterval is, then clears the flag because nothing
                // is left pending.
                SaveData();
                dataDirty = false;
            }
        }
        public void Merge(IPersistedStorageAccess storage)
        {
            // Only the save interval is taken from the other storage; no data entries are copied.
            saveInterval = storage.SaveInterval;
        }
        
        /// <summary>
        /// Add a generic object to the caching system - if the <see cref="SaveInterval"/> is 0 the method performs also a save - this could
        /// be overriden in subclasses for performane purposes
        /// </summary>
        protected void AddValue(string section, string key, object value)
        {
            lock (root)
            {
                data.Add(this.GetSectionKey(section, key), value);
                // A zero interval writes through on every add. Any other value only marks the data
                // dirty, and the one-second timer saves it later.
                if (TimeSpan.Zero.Equals(saveInterval))
                {
                    Save();
                }
                else
                {
                    dataDirty = true;
                }
            }
        }

        /// <summary>
        /// just return the key param
        /// </summary>
        protected virtual string GetSectionKey(string section, string key)
        {
            // The section is ignored by default, so the same key in different sections refers to
            // one entry unless a subclass overrides this.
            return key;
        }
    }
}
