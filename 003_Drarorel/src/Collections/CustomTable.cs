/*
 * A string-keyed dictionary of untyped values that can nest further CustomTable and CustomList
 * instances, with typed getters, path lookups, merging, deep cloning, flattening and XML export.
 * Every constructor compares keys with StringComparer.OrdinalIgnoreCase, so "Name" and "name" are
 * one entry. The new indexer returns null for a missing key, and its setter is the write path for
 * Add and Merge. Select walks keys split on '/' or '.' through nested dictionaries. SelectTree
 * adds '*' and trailing '%' wildcards and returns a pruned copy of the matching branches. Parsing
 * and text output go through Serializer, as in CustomList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Drarorel.Collections;

namespace Drarorel.Collections
{
    [Serializable()]
    public class CustomTable : Dictionary<string, object>, ISerializable
    {
        internal static readonly Type TYPE = typeof(CustomTable);
        /// <summary>
        /// Shared read-only instance; Add, Merge and the new indexer setter check the flag and
        /// throw.
        /// </summary>
        public static readonly CustomTable Empty = new CustomTable(true); //do not modify always readonly!
        //
        private readonly bool isReadonly;
        //
        #region Constructors

        private CustomTable(bool isReadonly) : base(StringComparer.OrdinalIgnoreCase) { this.isReadonly = isReadonly; }

        /// <summary>
        /// Every public constructor leaves the table writable; only Empty is built through the
        /// private read-only constructor.
        /// </summary>
        public CustomTable() : base(StringComparer.OrdinalIgnoreCase) { }

        public CustomTable(int capacity) : base(capacity, StringComparer.OrdinalIgnoreCase) { }

        /// <summary>
        /// Copies the entries shallowly, so nested tables and lists stay shared with the source.
        /// Keys that differ only in case collide and throw ArgumentException.
        /// </summary>
        public CustomTable(IDictionary<string, object> value) : base(value, StringComparer.OrdinalIgnoreCase) { }

        #endregion
        //
        #region Static Methods

        public static bool IsNullOrEmpty(CustomTable table)
        {
            return table == null || table.Count == 0;
        }
        
        public static bool IsNotNullOrEmpty(CustomTable table)
        {
            return !CustomTable.IsNullOrEmpty(table);
        }

        public static CustomTable EmptyIfNull(CustomTable value, bool editable = false)
        {
            // Without editable the shared read-only Empty is returned, so a caller that writes to
            // the result must pass editable as true.
            return value ?? (editable ? new CustomTable() : CustomTable.Empty);
        }

        public static Unknown ToUnknown(CustomTable table, bool nullIfEmpty = false)
        {
            // A null table always gives Unknown.Empty. An empty table does so only with
            // nullIfEmpty; otherwise it is serialized like any other table.
            return table == null 
                ? Unknown.Empty
                : nullIfEmpty && CustomTable.IsNullOrEmpty(table)
                    ? Unknown.Empty
                    : table.ToUnknown();
        }
        
        public static string ToString(CustomTable table, bool nullIfEmpty = false)
        {
            return table == null
                ? null
                : nullIfEmpty && CustomTable.IsNullOrEmpty(table)
                    ? null
                    : table.ToString();
        }
        
        public static CustomTable Parse(byte[] value, ParseMode mode = ParseMode.None)
        {
            CustomTable table = Serializer.From<CustomTable>(ContentFormat.Serialized, value);
            // When the serializer returns null, mode picks the result: Empty gives the shared
            // read-only table, New gives a fresh writable one, and any other mode gives null.
            // Serializer exceptions propagate.
            return table ?? (mode == ParseMode.Empty
                ? CustomTable.Empty
                : mode == ParseMode.New ? new CustomTable() : null);
        }

        public static CustomTable Parse(string value, ParseMode mode = ParseMode.None)
        {
            CustomTable table = Serializer.From<CustomTable>(ContentFormat.Serialized, value);
            return table ?? (mode == ParseMode.Empty
                ? CustomTable.Empty
                : mode == ParseMode.New ? new CustomTable() : null);
        }
        
        public static CustomTable Parse(Unknown value)
        {
            // Uses ParseMode.None, so a null parse result stays null.
            return CustomTable.Parse(value.ToString(true));
        }

        public static CustomTable Parse(Unknown value, ParseMode mode)
        {
            return CustomTable.Parse(value.ToString(true), mode);
        }

        public static bool TryParse(byte[] value, out CustomTable table)
        {
            // Exceptions become false with table set to null; a null parse result still returns
            // true.
            try { table = CustomTable.Parse(value, ParseMode.None); }
            catch { table = null; return false; }
            return true;
        }

        public static bool TryParse(string value, out CustomTable table)
        {
            try { table = CustomTable.Parse(value, ParseMode.None); }
            catch { table = null; return false; }
            return true;
        }

        public static bool TryParse(Unknown value, out CustomTable table)
        {
            try { table = CustomTable.Parse(value); }
            catch { table = null; return false; }
            return true;
        }

        public static CustomTable TryParse(byte[] value)
        {
            // Null here means either a failed parse or a parse that yielded nothing.
            CustomTable table; TryParse(value, out table); return table;
        }

        public static CustomTable TryParse(string value)
        {
            CustomTable list; TryParse(value, out list); return list;
        }

        public static CustomTable TryParse(Unknown value)
        {
            CustomTable list; TryParse(value, out list); return list;
        }

        public static bool Contains(CustomTable table, string name, bool containsIfTableIsNull = false)
        {
            // An empty table answers with containsIfTableIsNull just as a null one does, so
            // Contains(new CustomTable(), "x", true) is true. Otherwise the key match ignores
            // case.
            return CustomTable.IsNotNullOrEmpty(table) ? table.ContainsKey(name) : containsIfTableIsNull;
        }
        #endregion

        /// <summary>
        /// Because this indexer is declared new, code that holds the table as Dictionary&lt;string,
        /// object&gt; reaches the base indexer instead. That indexer throws KeyNotFoundException on
        /// a missing key and skips the read-only check.
        /// </summary>
        public new object this[string key]
        {
            get { object obj; this.TryGetValue(key, out obj); return obj; } //IF KEY NOT EXIST OR IS NULL RETURN NULL (NOT THROW)
            set { if (this.isReadonly) throw new ReadOnlyException(); base[key] = value; }
        }
        
        public void AddRange(IDictionary<string, object> table, bool onlyIfNotExists = false)
        {
            // A null or empty source returns before any write, so it is accepted even on the
            // read-only table.
            if (table == null || table.Count == 0) return;
            foreach (KeyValuePair<string, object> pair in table)
            {
                if (onlyIfNotExists && this.ContainsKey(pair.Key)) continue;
                // Goes through Add(string, object), so an existing key is overwritten unless
                // onlyIfNotExists skips it, and the read-only table throws on the first entry.
                this.Add(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Walks the keys through nested tables, adding an empty CustomTable for each missing level
        /// and storing value under the last key. Example: on an empty table with keys ["a","b"] and
        /// value 5, "a" is missing and not last, so a new table is added and becomes the current
        /// level. "b" is last, so 5 is stored and the null lowerTable ends the walk, giving { a: {
        /// b: 5 } }.
        /// </summary>
        public void Add(string[] keys, object value)
        {
            // Only the root table is checked for the read-only flag, and this happens before
            // anything is written.
            if (this.isReadonly) throw new ReadOnlyException();
            if (keys == null) return;
            CustomTable upperTable = this;
            CustomTable lowerTable = null;
            for (int i = 0; i < keys.Length; i++)
            {
                try
                {
                    // keys[i] binds to Select(string), which splits on '/' and '.'. A key holding
                    // those characters is therefore looked up as a path, while Add stores it as
                    // one literal key.
                    object temp = upperTable.Select(keys[i]);
                    if (temp == null)
                    {
                        if (i < keys.Length - 1)
                        {
                            upperTable.Add(keys[i], lowerTable = new CustomTable());
                        }
                        else
                        {
                            lowerTable = null;
                            upperTable.Add(keys[i], value);
                        }
                    }
                    else
                    {
                        // A value other than a table found on the path is overwritten by value at
                        // that level and the walk stops, so the remaining keys are dropped.
                        if (!(temp is CustomTable))
                        {
                            upperTable.Add(keys[i], value);
                            break;
                        } 
                        if (temp is CustomTable)
                        {
                            lowerTable = (CustomTable)temp;
                        }
                    }
                    // A found table becomes the next level; a null lowerTable ends the walk.
                    if ((upperTable = lowerTable) == null) break;
                }
                catch (Exception e)
                {
                    // The failure is wrapped together with the dotted path and the failing key, so
                    // keys ["a","b"] failing at "b" pass Item("a.b", "b").
                    throw ExceptionUtil.Create(e, new Item(string.Join(".", keys), keys[i]));
                }
            }
        }
        
        public void Add(string key, Enum value)
        {
            if (this.isReadonly) throw new ReadOnlyException();
            if (key == null) throw new ArgumentNullException("key");
            // A null enum stores null; otherwise the stored value is what
            // TypeUtil.ConvertEnumValue returns, not the enum itself.
            this[key] = value != null ? TypeUtil.ConvertEnumValue(value) : null;
        }

        public void Add(string key, object value)
        {
            if (this.isReadonly) throw new ReadOnlyException();
            if (key == null) throw new ArgumentNullException("key");
            // Writing through the indexer overwrites an existing key instead of throwing as
            // Dictionary.Add would; null values are allowed.
            this[key] = value;
        }

        public void Add(string key, object value, object ignoreValue)
        {
            // The test is reference equality on object, so boxed value types never match: Add("n",
            // 0, 0) still stores 0 because the two zeros are separate boxes.
            if (value == ignoreValue) return;
            this.Add(key, value);
        }
        
        public object GetValue(string key)
        {
            return this[key];
        }

        public TValue GetValue<TValue>(string key)
        {
            // A missing key with a value-type TValue throws NullReferenceException on unboxing,
            // and a value of another type throws InvalidCastException.
            return (TValue)this[key];
        }
        
        public CustomTable GetTable(string key)
        {
            return this[key] as CustomTable;
        }
        
        public CustomList GetList(string key)
        {
            return this[key] as CustomList;
        }

        public Collection<TValue> GetCollection<TValue>(string key, bool ignoreInvalidValues = true)
            where TValue : ISerializable, new()
        {
            List<TValue> list = this.GetList<TValue>(key, ignoreInvalidValues);
            // Wraps the list from GetList<TValue>, so the same rules apply.
            return list == null ? null : new Collection<TValue>(list);
        }

        public List<TValue> GetList<TValue>(string key, bool ignoreInvalidValues = true)
            where TValue : ISerializable, new()
        {
            // A List<TValue> stored directly under the key is returned as the same instance, so
            // changes to it show up in the table.
            List<TValue> list = this.GetValue(key) as List<TValue>;
            if (list != null) return list;
            list = new List<TValue>();
            CustomList temp = this.GetList(key);
            if (CustomList.IsNotNullOrEmpty(temp))
            {
                foreach (object item in temp)
                {
                    // Items are deserialized from their ToString text. A null item throws inside
                    // the try, so with ignoreInvalidValues it is skipped rather than added as a
                    // default; without that flag the NullReferenceException propagates.
                    try { list.Add(Serializer.From<TValue>(ContentFormat.Serialized, item.ToString())); }
                    catch { if (!ignoreInvalidValues) throw; }
                }
            }
            return list;
        }

        public Identifier GetIdentifier(string key)
        {
            object temp = this[key];
            if (temp is Identifier) return (Identifier)temp;
            if (temp is string) return Identifier.Parse((string)temp, true);
            // A long becomes the identifier value directly; an int or any other unlisted type
            // gives Identifier.Undefined.
            if (temp is long) return new Identifier((long)temp);
            return Identifier.Undefined;
        }

        public string GetString(string key, string defaultValue = null)
        {
            return this[key] as string ?? defaultValue;
        }

        public Unknown GetUnknown(string key)
        {
            object temp = this[key];
            if (temp == null) return Unknown.Empty;
            if (temp is Unknown) return (Unknown)temp;
            if (temp is string) return new Unknown((string)temp);
            // Nested tables and lists are serialized into an Unknown; unsupported types throw
            // ArgumentException.
            if (temp is CustomTable) return ((CustomTable)temp).ToUnknown();
            if (temp is CustomList) return ((CustomList)temp).ToUnknown();
            throw new ArgumentException("CustomTable.GetUnknown value not supported type '" + temp.GetType().FullName + "'!");
        }

        public TimeSpan GetTimeSpan(string key, TimeSpan defaultValue)
        {
            object value = this[key];
            if (value == null) return defaultValue;
            // Numbers of each listed type count as milliseconds, so 1500 or 1500.0 gives
            // 00:00:01.5. Strings go through TimeSpan.Parse, and other types give defaultValue.
            if (value is long) return TimeSpan.FromMilliseconds((long)value);
            if (value is int) return TimeSpan.FromMilliseconds((int)value);
            if (value is short) return TimeSpan.FromMilliseconds((short)value);
            if (value is float) return TimeSpan.FromMilliseconds((float)value);
            if (value is double) return TimeSpan.FromMilliseconds((double)value);
            if (value is string) return TimeSpan.Parse((string)value);
            if (value is TimeSpan) return (TimeSpan)value;
            return defaultValue;
        }

        public DateTime GetDateTime(string key)
        {
            return this.GetDateTime(key, DateTime.MinValue);
        }

        public DateTime GetDateTime(string key, DateTime defaultValue)
        {
            object value = this[key];
            if (value == null) return defaultValue;
            // A long counts milliseconds from DateTimeUtil.MainTime; strings parse with the
            // invariant culture.
            if (value is long) return DateTimeUtil.MainTime.AddMilliseconds((long)value);
            if (value is string) return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (value is DateTime) return (DateTime)value;
            return defaultValue;
        }
        
        public double GetDouble(string key, double defaultValue = double.NaN)
        {
            object value = this[key];
            return value != null
                ? Convert.ToDouble(value, NumberFormatInfo.InvariantInfo)
                : defaultValue;
        }

        public float GetSingle(string key, float defaultValue = float.NaN)
        {
            object value = this[key];
            return value != null
                ? Convert.ToSingle(value)
                : defaultValue;
        }

        public long GetInt64(string key, long defaultValue = 0)
        {
            object value = this[key];
            return value != null
                ? Convert.ToInt64(value)
                : defaultValue;
        }

        public int GetInt32(string key, int defaultValue = 0)
        {
            object value = this[key];
            // Fractions round to even, so 2.5 gives 2 and 3.5 gives 4. A missing key or a null
            // gives defaultValue, but an unconvertible value throws.
            return value != null
                ? Convert.ToInt32(value)
                : defaultValue;
        }

        public short GetInt16(string key, short defaultValue = 0)
        {
            object value = this[key];
            return value != null
                ? Convert.ToInt16(value)
                : defaultValue;
        }

        public byte GetByte(string key)
        {
            object value = this[key];
            // A value such as 300 throws OverflowException rather than wrapping around; null gives
            // 0.
            return value != null
                ? Convert.ToByte(value)
                : (byte)0;
        }

        public char GetChar(string key)
        {
            object value = this[key];
            return value != null
                ? Convert.ToChar(value)
                : '\0';
        }

        public bool GetBoolean(string key, bool defaultValue = false)
        {
            object value = this[key];
            // Text must be "True" or "False" in any case, and any nonzero number counts as true.
            return value != null
                ? Convert.ToBoolean(value)
                : defaultValue;
        }

        public TEnum GetEnum<TEnum>(string key)
        {
            object value = this[key];
            if (value == null) return default(TEnum);
            // Accepts a stored TEnum, a name or numeric string through the case-sensitive
            // Enum.Parse, or an integral number through Enum.ToObject. A floating value throws
            // ArgumentException there.
            if (value is TEnum) return (TEnum)value;
            if (value is string) return (TEnum)Enum.Parse(typeof(TEnum), (string)value);
            return (TEnum)Enum.ToObject(typeof(TEnum), value);
        }

        public void Merge(CustomTable table, bool replaceIfExists = false, bool tryConvert = false)
        {
            // A null or empty source returns before the read-only check, so merging nothing into
            // Empty does not throw.
            if (IsNullOrEmpty(table)) return;
            if (this.isReadonly) throw new ReadOnlyException();
            foreach (KeyValuePair<string, object> pair in table)
            {
                object value;
                // A missing key, or one holding null, takes the incoming value; an incoming null
                // never overwrites an existing value.
                if (!this.TryGetValue(pair.Key, out value) || value == null) this.Add(pair.Key, pair.Value);
                else if (pair.Value != null)
                {
                    // Nested tables merge recursively with the default flags, so replaceIfExists
                    // and tryConvert do not reach deeper levels.
                    if (value is CustomTable && pair.Value is CustomTable)
                    {
                        ((CustomTable)value).Merge((CustomTable)pair.Value);
                    }
                    else if (value.GetType() != pair.Value.GetType())
                    {
                        // When the types differ, the incoming value replaces the old one as it is
                        // only if both flags are set; otherwise the merge throws, and keys handled
                        // earlier stay changed. Example: { a: 1 } merged with { a: "x" } throws
                        // unless both flags are true.
                        if (tryConvert && replaceIfExists)
                        {
                            this[pair.Key] = pair.Value;
                        }
                        else
                        {
                            throw new ArgumentException("No mergeable tables!");
                        }
                    }
                    else if (replaceIfExists)
                    {
                        // A value of the same type is replaced only with replaceIfExists;
                        // otherwise the existing value stays.
                        this[pair.Key] = pair.Value;
                    }
                }
            }
        }
        
        public object SelectTree(params string[] keys)
        {
            if (CollectionUtil.IsNullOrEmpty(keys)) return null;
            while (keys.Length > 0 && keys[keys.Length - 1] == "*") Array.Resize(ref keys, keys.Length - 1);
            // Trailing "*" segments are stripped first, so ["a","*"] becomes ["a"], and a path
            // made only of wildcards returns the table itself. Array.Resize replaces the local
            // array, leaving the caller's array untouched.
            return !CollectionUtil.IsNullOrEmpty(keys) ? this.SelectTree(keys, 0) : this;
        }

        public object SelectTree(string keys)
        {
            return keys != null ? this.SelectTree(keys.Split('/', '.')) : null;
        }

        private object SelectTree(string[] keys, int pos)
        {
            if (this.Count == 0) return null;
            CustomTable table = null;
            string key = keys[pos];
            if (key == "*")
            {
                foreach (KeyValuePair<string, object> pair in this)
                {
                    object value = this.selectTreeInternal(pair.Key, keys, pos);
                    if (value == null) continue;
                    if (table == null) table = new CustomTable();
                    table.Add(pair.Key, value);
                }
            }
            else if (key.EndsWith("%"))
            {
                // A trailing % turns the segment into a prefix, so "ab%" matches the keys that
                // StringUtil.StartsWith says begin with "ab".
                string preKey = key.Substring(0, key.Length - 1);
                foreach (KeyValuePair<string, object> pair in this)
                {
                    if (!StringUtil.StartsWith(pair.Key, preKey)) continue;
                    object value = this.selectTreeInternal(pair.Key, keys, pos);
                    if (value == null) continue;
                    if (table == null) table = new CustomTable();
                    table.Add(pair.Key, value);
                }
            }
            else
            {
                object value = this.selectTreeInternal(key, keys, pos);
                if (value != null)
                {
                    if (table == null) table = new CustomTable();
                    // An exact match stores the value under the key as it was queried, while the
                    // wildcard branches use the stored key, so the casing in the result can
                    // differ.
                    table.Add(key, value);
                }
            }
            return table;
        }

        private object selectTreeInternal(string key, string[] keys, int pos)
        {
            object temp = this[key];
            // At the last segment any value is returned, a whole subtree included. Before it, only
            // a CustomTable is descended, so a list or scalar in the middle of the path ends that
            // branch.
            if (pos == keys.Length - 1) return temp;
            if (temp is CustomTable) return ((CustomTable)temp).SelectTree(keys, pos + 1);
            return null;
        }

        public object Select(params string[] keys)
        {
            if (CollectionUtil.IsNullOrEmpty(keys)) return null;
            // The walk descends through any IDictionary, not only CustomTable, so a nested plain
            // dictionary is searched with its own key comparison.
            IDictionary dict = this;
            for (int i = 0; i < keys.Length - 1; i++)
            {
                if (!dict.Contains(keys[i])) { dict = null; break; }
                object temp = dict[keys[i]];
                if (temp is IDictionary) dict = (IDictionary)temp;
                else { dict = null; break; }
            }
            // Null stands for a missing step, a non-dictionary step and a stored null alike.
            // Example: { a: { b: 5 } } with "a.b" gives 5, and with "a.b.c" gives null because 5
            // is not a dictionary.
            return dict == null || !dict.Contains(keys[keys.Length - 1]) ? null : dict[keys[keys.Length - 1]];
        }

        public object Select(string keys)
        {
            return keys != null ? this.Select(keys.Split('/', '.')) : null;
        }
        
        public CustomTable SelectTable(string keys)
        {
            return this.Select(keys) as CustomTable;
        }

        public CustomList SelectList(string keys)
        {
            return this.Select(keys) as CustomList;
        }

        public string SelectString(string keys)
        {
            return this.Select(keys) as string;
        }

        public string SelectString(params string[] keys)
        {
            return this.Select(keys) as string;
        }

        public DateTime SelectDateTime(string keys)
        {
            object value = this.Select(keys);
            if (value == null) return DateTime.MinValue;
            // A long goes through DateTimeUtil.FromMainTime. Only long and string values are read;
            // any other type, DateTime included, gives DateTime.MinValue.
            if (value is long) return DateTimeUtil.FromMainTime((long)value);
            if (value is string) return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            return DateTime.MinValue;
        }

        public double SelectDouble(string keys, double defaultValue = double.NaN)
        {
            object value = this.Select(keys);
            return value != null
                ? Convert.ToDouble(value)
                : defaultValue;
        }

        public float SelectSingle(string keys, float defaultValue = float.NaN)
        {
            object value = this.Select(keys);
            return value != null
                ? Convert.ToSingle(value)
                : defaultValue;
        }

        public long SelectInt64(string keys)
        {
            // Convert.ToInt64 turns the null from a missing path into 0; these integer Select
            // getters have no separate default.
            return Convert.ToInt64(this.Select(keys));
        }

        public int SelectInt32(string keys)
        {
            return Convert.ToInt32(this.Select(keys));
        }

        public short SelectInt16(string keys)
        {
            return Convert.ToInt16(this.Select(keys));
        }

        public bool SelectBoolean(string keys, bool defaultValue = false)
        {
            object value = this.Select(keys);
            return value != null
                ? Convert.ToBoolean(value)
                : defaultValue;
        }
        
        public CustomTable Clone()
        {
            // Makes a deep copy: nested dictionaries and lists are rebuilt, and every other value
            // is shared by reference.
            return this.Clone((IDictionary)this);
        }

        private CustomTable Clone(IDictionary table)
        {
            if (table == null) return null;
            // An empty source, the read-only Empty included, gives a fresh writable table.
            if (table.Count == 0) return new CustomTable();
            CustomTable newTable = new CustomTable(table.Count);
            foreach (DictionaryEntry pair in table)
            {
                // Keys are cast to string, so a nested dictionary with non-string keys throws
                // InvalidCastException. Any IList, arrays included, becomes a CustomList and any
                // IDictionary a CustomTable, so a byte[] value comes back as a CustomList of boxed
                // bytes.
                if (pair.Value == null) newTable.Add((string)pair.Key, pair.Value);
                else if (pair.Value is IList) newTable.Add((string)pair.Key, this.Clone((IList)pair.Value));
                else if (pair.Value is IDictionary) newTable.Add((string)pair.Key, this.Clone((IDictionary)pair.Value));
                else newTable.Add((string)pair.Key, pair.Value);
            }
            return newTable;
        }

        private IList Clone(IList list)
        {
            if (list == null) return null;
            // An empty list also becomes a new CustomList rather than a copy of its original type.
            if (list.Count == 0) return new CustomList();
            CustomList newList = new CustomList(list.Count);
            foreach (object item in list)
            {
                if (item == null) newList.Add(item);
                else if (item is IList) newList.Add(this.Clone((IList)item));
                else if (item is IDictionary) newList.Add(this.Clone((IDictionary)item));
                else newList.Add(item);
            }
            return newList;
        }
        
        public Dictionary<string, TValue> ToDictionary<TValue>(Converter<object, TValue> converter)
            where TValue : IConvertible
        {
            if (converter == null) throw new ArgumentNullException("converter");
            // The result also ignores case in its keys; an exception from converter propagates and
            // no dictionary is returned.
            Dictionary<string, TValue> dict = new Dictionary<string, TValue>(this.Count, StringComparer.OrdinalIgnoreCase);
            foreach (KeyValuePair<string, object> pair in this) dict.Add(pair.Key, converter(pair.Value));
            return dict;
        }
        
        public override string ToString()
        {
            // Uses the current Serializer.Version with no parameters.
            return Serializer.ToString(this, Serializer.Version, null);
        }

        /// <summary>The JSON text of the table, as ToString gives it.</summary>
        public string ToJsonString()
        {
            return this.ToString();
        }

        /// <summary>
        /// The leaf values of the nested tables under one level of dotted keys: { a: { b: 1 } }
        /// gives "a.b" = 1.
        /// </summary>
        public Dictionary<string, object> Flatten()
        {
            var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            this.Flatten(null, result);
            return result;
        }

        /// <summary>
        /// Recurses through every nested CustomTable, not just one level, so { a: { b: { c: 1 } } }
        /// gives "a.b.c" = 1. Lists and other values are leaves, and an empty nested table adds no
        /// key. A literal key "a.b" collides with a nested a and b, and the later write wins.
        /// </summary>
        private void Flatten(string prefix, Dictionary<string, object> result)
        {
            foreach (KeyValuePair<string, object> pair in this)
            {
                string key = prefix == null ? pair.Key : prefix + "." + pair.Key;
                CustomTable table = pair.Value as CustomTable;
                if (table != null) table.Flatten(key, result);
                else result[key] = pair.Value;
            }
        }

        public Unknown ToUnknown(int version, CustomTable parameters = null)
        {
            // version and parameters are passed on to Serializer.ToString unchanged.
            return new Unknown(Serializer.ToString(this, version, parameters));
        }

        public Unknown ToUnknown()
        {
            return new Unknown(Serializer.ToString(this, Serializer.Version, null));
        }

        public XmlDocument ToXmlDocument(string rootName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The root element takes rootName and is appended first. Keys become element names, so
            // a key that is not a valid XML name makes CreateElement throw XmlException.
            ToXml(this, xmlDoc, xmlDoc.AppendChild(xmlDoc.CreateElement(rootName)));
            return xmlDoc;
        }

        /// <summary>
        /// Null values are skipped. A list becomes an element whose children are "item" elements
        /// with an "index" attribute holding the list position, so [x, null, y] yields indexes 0
        /// and 2.
        /// </summary>
        private void ToXml(CustomTable table, XmlDocument xmlDoc, XmlNode currentNode)
        {
            foreach (KeyValuePair<string, object> pair in table)
            {
                if (pair.Value == null) continue;
                if (pair.Value is CustomList)
                {
                    XmlNode node = currentNode.AppendChild(xmlDoc.CreateElement(pair.Key));
                    CustomList list = (CustomList)pair.Value;
                    for (int i = 0; i < list.Count; i++)
                    {
                        object item = list[i];
                        if (item == null) continue;
                        // A list nested directly in a list has no XML form here and throws.
                        if (item is CustomList) throw ExceptionUtil.CreateNotSupported(this);
                        if (item is CustomTable)
                        {
                            XmlNode temp = xmlDoc.CreateElement("item");
                            temp.Attributes.Append(xmlDoc.CreateAttribute("index")).Value = i.ToString();
                            this.ToXml((CustomTable)item, xmlDoc, temp);
                            node.AppendChild(temp);
                        }
                        else
                        {
                            XmlNode temp = xmlDoc.CreateElement("item");
                            temp.Attributes.Append(xmlDoc.CreateAttribute("index")).Value = i.ToString();
                            // Strings over 64 characters go into a CDATA section. Other values use
                            // ToString, so numbers follow the current culture.
                            if (item is string && ((string)item).Length > 64) temp.AppendChild(xmlDoc.CreateCDataSection(item.ToString()));
                            else temp.AppendChild(xmlDoc.CreateTextNode(item.ToString()));
                            node.AppendChild(temp);
                        }
                    }
                }
                else if (pair.Value is CustomTable)
                {
                    XmlNode node = currentNode.AppendChild(xmlDoc.CreateElement(pair.Key));
                    this.ToXml((CustomTable)pair.Value, xmlDoc, node);
                }
                else
                {
                    XmlNode node = xmlDoc.CreateElement(pair.Key);
                    if (pair.Value is string && ((string)pair.Value).Length > 64) node.AppendChild(xmlDoc.CreateCDataSection(pair.Value.ToString()));
                    else node.AppendChild(xmlDoc.CreateTextNode(pair.Value.ToString()));
                    currentNode.AppendChild(node);
                }
            }
        }

        /// <summary>
        /// These ISerializable members are empty and virtual, so the base class reads and writes
        /// nothing through them and a subclass may override them.
        /// </summary>
        public virtual void Serialize(Builder builder)
        {
        }
        
        public virtual void Deserialize(Parser parser)
        {
        }
    }
}
