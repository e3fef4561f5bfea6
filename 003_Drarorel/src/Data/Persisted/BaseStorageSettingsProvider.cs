/*
 * Keeps settings in an in-memory table keyed by section and key joined with '#', and leaves
 * persistence to subclasses through LoadData and SaveData. Add and Remove mark the table dirty,
 * and the once-per-second OnTimer saves it only when dirty, so several writes result in one save
 * per tick. Clear saves at once instead. Load marks the provider ready when the subclass reports
 * completion. Writers, Load, Save and some readers share the root lock.
 */
namespace Drarorel.Data.Persisted {

    using System;
    using Drarorel.Collections;
    using Drarorel.Serialization;

    /// <summary>
    /// Abstract class for settings provider which has internal storage mechanism, e.g. filesystem or remote server.
    /// </summary>
    public abstract class BaseStorageSettingsProvider : Drarorel.Context.IContext, ISettingsProvider {

        protected CustomTable data;
        /// <summary>
        /// Set by Add and by a successful Remove. Cleared by CheckSave just before saving and by
        /// Clear after its save.
        /// </summary>
        protected bool dataDirty;
        private bool loading;
        private bool loaded;

        public BaseStorageSettingsProvider() {
            this.data = new CustomTable();
        }

        /// <summary>
        /// Gets a value indicating whether the data has been loaded.
        /// </summary>
        public bool IsReady {
            get { return this.loaded; }
        }

        public virtual string Name {
            get { return "StorageSettingsProvider"; }
        }

        public bool TimerEnabled {
            get { return true; }
        }

        public int TimerIntervalMilis {
            // When this provider is scheduled as a context, OnTimer and its dirty check run every
            // 1000 ms.
            get { return 1000; }
        }
        
        public void Load(Action onDone) {
            lock (this.root) {
                this.loading = true;
                // The lock covers only the call into LoadData. If the subclass finishes
                // asynchronously, the callback sets loaded and calls onDone outside the lock.
                // onDone must not be null, because the callback invokes it unconditionally.
                LoadData(() => {
                    this.loading = false;
                    loaded = true;
                    onDone();
                });
            }
        }
        
        public void Save() {
            lock (this.root) {
                this.SaveData();
            }
        }
        
        public void OnTimer() {
            this.CheckSave();
        }

        private void CheckSave() {
            if (this.dataDirty) {
                // Cleared before saving, so a write that lands after this point sets the flag
                // again and is saved on a later tick.
                this.dataDirty = false;
                this.Save();
            }
        }

        public void Add(string section, string key, object value) {
            lock (this.root) {
                this.data.Add(this.GetSectionKey(section, key), value);
                this.dataDirty = true;
            }
        }

        /// <summary>
        /// Removal sets dataDirty, so it is persisted by the next timer save.
        /// </summary>
        public bool Remove(string section, string key) {
            lock (this.root) {
                bool removed = this.data.Remove(this.GetSectionKey(section, key));
                if (removed) {
                    this.dataDirty = true;
                }
                return removed;
            }
        }

        public T GetValue<T>(int protocolVersion, string section, string key, T defaultValue) where T : ISerializable, new() {
            object value = this.data.GetValue(this.GetSectionKey(section, key));
            if (value == null) {
                return defaultValue;
            }
            // A value already of type T is returned as stored. Anything else, such as text loaded
            // from storage, is rebuilt into T by parsing its string form as JSON under
            // protocolVersion.
            if (value is T) {
                return (T)value;
            }

            return Serializer.FromJson<T>(value.ToString(), protocolVersion);
        }

        public TEnum GetEnum<TEnum>(string section, string key) {
            return this.data.GetEnum<TEnum>(this.GetSectionKey(section, key));
        }

        /// <summary>
        /// defaultValue is returned when the key is not stored.
        /// </summary>
        public byte GetByte(string section, string key, byte defaultValue) {
            string secKey = this.GetSectionKey(section, key);
            if (!this.data.ContainsKey(secKey)) {
                return defaultValue;
            }
            return this.data.GetByte(secKey);
        }

        public short GetInt16(string section, string key, short defaultValue) {
            return this.data.GetInt16(this.GetSectionKey(section, key), defaultValue);
        }

        public int GetInt32(string section, string key, int defaultValue) {
            return this.data.GetInt32(this.GetSectionKey(section, key), defaultValue);
        }

        public long GetInt64(string section, string key, long defaultValue) {
            return this.data.GetInt64(this.GetSectionKey(section, key), defaultValue);
        }

        public string GetString(string section, string key, string defaultValue) {
            string secKey = this.GetSectionKey(section, key);
            lock (this.root) {
                object value;
                if (this.data.TryGetValue(secKey, out value)) {
                    // A key stored with a null value returns null, not defaultValue; only a
                    // missing key gives defaultValue.
                    return value == null ? null : value.ToString();
                }
                return defaultValue;
            }
        }

        public bool GetBoolean(string section, string key, bool defaultValue) {
            return this.data.GetBoolean(this.GetSectionKey(section, key), defaultValue);
        }

        public bool HasKey(string section, string key) {
            string secKey;
            bool result;
            lock (this.root) {
                secKey = this.GetSectionKey(section, key);
                result = this.data.ContainsKey(secKey);
            }
            return result;
        }

        public void Clear() {
            lock (this.root) {
                this.data.Clear();
                // Unlike Add and Remove, Clear writes immediately. It clears the flag afterward so
                // the next tick does not save the emptied table again.
                this.SaveData();
                this.dataDirty = false;
            }
        }

        private string GetSectionKey(string section, string key) {
            // For example, section "audio" and key "volume" give the table key "audio#volume".
            return section + "#" + key;
        }
        
        protected abstract void SaveData();

        protected abstract void LoadData(Action onDone);


        /// <summary>
        /// Field initializers run before the constructor body, so this lock object exists for every
        /// locked method.
        /// </summary>
        private object root = new object();
    }

}
