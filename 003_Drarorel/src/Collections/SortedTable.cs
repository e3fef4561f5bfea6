/*
 * Indexes values two ways: by a sort key, under which several values can share a key and
 * enumeration follows key order, and by a reference key that maps to exactly one value. Four
 * dictionaries are kept in step: sort key to values, keyRef to value, sort key to keyRefs, and
 * keyRef back to its sort key. Add and Insert first call RemoveByRef, so a keyRef that is added
 * again moves to its new sort key and value. When TKeyRef is string, both keyRef dictionaries
 * compare ordinally ignoring case, and null string keys are turned away before reaching any
 * dictionary.
 */
namespace Drarorel.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class SortedTable<TSortKey, TKeyRef, TValue> : IEnumerable<TValue> where TSortKey : IComparable where TValue : class, IEquatable<TValue>
    {
        /// <summary>
        /// Taken by Add, Insert, Clear and RemoveByRef around every change to the four
        /// dictionaries.
        /// </summary>
        private readonly Object syncRoot;
        private readonly SortedDictionary<TSortKey, List<TValue>> table;
        private readonly Dictionary<TKeyRef, TValue> tableRef;
        /// <summary>
        /// Lists the keyRefs stored under each sort key; RemoveByRef drops a key once its list is
        /// empty.
        /// </summary>
        private readonly Dictionary<TSortKey, List<TKeyRef>> keys;
        private readonly Dictionary<TKeyRef, TSortKey> keysReversed;
        /// <summary>
        /// True only for string TSortKey; lets methods return early on a null key instead of
        /// passing it to a dictionary, which rejects null keys.
        /// </summary>
        private readonly bool keyNullable = false;
        private readonly bool keyRefNullable = false;

        public SortedTable() : this(10)
        {
        }

        public SortedTable(int capacity)
        {
            if (capacity <= 0) throw new ArgumentOutOfRangeException("capacity");
            syncRoot = new object();
            table = new SortedDictionary<TSortKey, List<TValue>>();
            // For string keyRefs StringComparer.OrdinalIgnoreCase makes "A" and "a" the same
            // keyRef; for other types null selects the default comparer.
            tableRef = new Dictionary<TKeyRef, TValue>(capacity, typeof(string) == typeof(TKeyRef) ? (IEqualityComparer<TKeyRef>)(object)StringComparer.OrdinalIgnoreCase : null);

            keys = new Dictionary<TSortKey, List<TKeyRef>>();
            // Shares tableRef's comparer so both keyRef dictionaries agree on which keyRefs are
            // equal.
            keysReversed = new Dictionary<TKeyRef, TSortKey>(tableRef.Comparer);

            // check for string type
            if (typeof(string) == typeof(TSortKey)) keyNullable = true;
            if (typeof(string) == typeof(TKeyRef)) keyRefNullable = true;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        //-----------------------------------------------------------------------------
        #region Public properties

        public int Count { get { return this.table.Count; } }
        /// <summary>
        /// Both indexers throw KeyNotFoundException for an absent key.
        /// </summary>
        public List<TValue> this[TSortKey primary] { get { return table[primary]; } }
        public TValue this[TKeyRef secondary] { get { return tableRef[secondary]; } }
        public List<TValue> Values
        {
            get
            {
                // Flattens every value list in ascending sort-key order into a new list; the
                // capacity hint is the number of distinct sort keys, which is also what Count
                // returns, with a minimum of 1.
                var values = new List<TValue>(Math.Max(1, this.table.Count));
                foreach (var list in this.table.Values) values.AddRange(list);
                return values;
            }
        }

        #endregion

        //-----------------------------------------------------------------------------
        #region Public methods

        public IEnumerator<TValue> GetEnumerator()
        {
            // Yields values by ascending sort key and, within a key, in list order, which Insert
            // can set by position.
            foreach (var kvp in this.table)
                foreach (TValue value in kvp.Value)
                    yield return value;
        }

        //-----------------------------------------------------------------------------
        public bool Contains(TSortKey key)
        {
            if (this.keyNullable && ReferenceEquals(key, null)) return false;
            return this.table.ContainsKey(key);
        }

        public bool ContainsByRef(TKeyRef keyRef)
        {
            if (this.keyRefNullable && ReferenceEquals(keyRef, null)) return false;
            return this.tableRef.ContainsKey(keyRef);
        }
        
        /// <summary>
        /// Number of values under key; 0 for an absent key or a null string key.
        /// </summary>
        public int CountByKey(TSortKey key)
        {
            if (this.keyNullable && ReferenceEquals(key, null)) return 0;
            List<TValue> list;
            if (this.TryGetValue(key, out list) && list != null)
                return list.Count;
            return 0;
        }

        /// <summary>
        /// Finds value in its sort key's list through IEquatable equality, or returns -1 when the
        /// key or the value is absent.
        /// </summary>
        public int IndexOfKeyRef(TSortKey key, TValue value)
        {
            if (this.keyNullable && ReferenceEquals(key, null)) return -1;
            List<TValue> list;
            return (this.TryGetValue(key, out list) && list != null) ? list.IndexOf(value) : -1;
        }
    
        //-----------------------------------------------------------------------------
        public void Add(TSortKey key, TKeyRef keyRef, TValue value, bool throwExIfExists = false)
        {
            // A null string key or keyRef makes Add return without adding anything.
            if (this.keyNullable && ReferenceEquals(key, null)) return;
            if (this.keyRefNullable && ReferenceEquals(keyRef, null)) return;

            // With throwExIfExists, any existing sort key or keyRef raises ArgumentException
            // before anything changes; without it, values under an existing sort key are appended.
            if (throwExIfExists && this.table.ContainsKey(key)) throw new ArgumentException($"Table already contains key '{key}'");
            if (throwExIfExists && this.tableRef.ContainsKey(keyRef)) throw new ArgumentException($"Table already contains keyRef '{keyRef}'");
            if (throwExIfExists && this.keysReversed.ContainsKey(keyRef)) throw new ArgumentException($"Table already contains keyRef '{keyRef}'");
            if (throwExIfExists && this.keys.ContainsKey(key)) throw new ArgumentException($"Table already contains key '{key}'");

            lock (this.syncRoot)
            {
                // Removes any earlier entry for keyRef from all four dictionaries; C# lock is
                // reentrant, so the lock taken again inside RemoveByRef does not block.
                this.RemoveByRef(keyRef);
                List<TValue> list;
                if (!this.table.TryGetValue(key, out list))
                {
                    list = new List<TValue>();
                    this.table.Add(key, list);
                }
                // Example: Add(5, "a", x) then Add(5, "b", y) leaves table[5] = [x, y] and keys[5]
                // = ["a", "b"].
                list.Add(value);

                TValue prevValue;
                // A repeated keyRef overwrites its value and sort key; its earlier entry was
                // removed above.
                if (!this.tableRef.TryGetValue(keyRef, out prevValue))
                    this.tableRef.Add(keyRef, value);
                else this.tableRef[keyRef] = value;
                if (!this.keysReversed.ContainsKey(keyRef))
                    this.keysReversed.Add(keyRef, key);
                else this.keysReversed[keyRef] = key;

                List<TKeyRef> keyRefs;
                if (!this.keys.TryGetValue(key, out keyRefs))
                {
                    keyRefs = new List<TKeyRef>();
                    this.keys.Add(key, keyRefs);
                }
                keyRefs.Add(keyRef);
            }

        }

        //-----------------------------------------------------------------------------
        public void Insert(TSortKey key, TKeyRef keyRef, TValue value, int position, bool throwExIfExists = false)
        {
            if (this.keyNullable && ReferenceEquals(key, null)) return;
            if (this.keyRefNullable && ReferenceEquals(keyRef, null)) return;

            // Count here is the number of distinct sort keys in the table.
            if (throwExIfExists && position > this.Count) throw new ArgumentException($"Cannot insert keyRef to position '{position}'. key '{key}' only has '{this.Count}' items");

            if (throwExIfExists && this.table.ContainsKey(key)) throw new ArgumentException($"Table already contains key '{key}'");
            if (throwExIfExists && this.tableRef.ContainsKey(keyRef)) throw new ArgumentException($"Table already contains keyRef '{keyRef}'");
            if (throwExIfExists && this.keysReversed.ContainsKey(keyRef)) throw new ArgumentException($"Table already contains keyRef '{keyRef}'");
            if (throwExIfExists && this.keys.ContainsKey(key)) throw new ArgumentException($"Table already contains key '{key}'");

            lock (this.syncRoot)
            {
                this.RemoveByRef(keyRef);
                List<TValue> list;
                if (!this.table.TryGetValue(key, out list))
                {
                    list = new List<TValue>();
                    this.table.Add(key, list);
                }

                // Positions past the end append and negative positions insert at the front: with 3
                // values, position 5 appends, -2 inserts at index 0 and 1 inserts at index 1.
                if (list.Count > position)
                    list.Insert((position >= 0 ? position : 0), value);
                else list.Add(value);

                TValue prevValue;
                if (!this.tableRef.TryGetValue(keyRef, out prevValue))
                    this.tableRef.Add(keyRef, value);
                else this.tableRef[keyRef] = value;
                // Any earlier entry for keyRef was removed above, so this Add meets no
                // duplicate.
                this.keysReversed.Add(keyRef, key);

                List<TKeyRef> keyRefs;
                if (!this.keys.TryGetValue(key, out keyRefs))
                {
                    keyRefs = new List<TKeyRef>();
                    this.keys.Add(key, keyRefs);
                }
                keyRefs.Add(keyRef);
            }

        }

        //-----------------------------------------------------------------------------
        public List<TValue> GetValue(TSortKey key)
        {
            // Returns null for an absent key, because TryGetValue leaves the out value at its
            // default.
            List<TValue> value;
            this.TryGetValue(key, out value);
            return value;
        }

        public bool TryGetValue(TSortKey key, out List<TValue> value)
        {
            return this.table.TryGetValue(key, out value);
        }

        //-----------------------------------------------------------------------------
        public TValue GetValueByRef(TKeyRef keyRef)
        {
            // Returns null, the default for this class-constrained TValue, when keyRef is absent.
            TValue value;
            this.TryGetValueByRef(keyRef, out value);
            return value;
        }

        public bool TryGetValueByRef(TKeyRef keyRef, out TValue value)
        {
            return this.tableRef.TryGetValue(keyRef, out value);
        }

        //-----------------------------------------------------------------------------
        public void Clear()
        {
            // All four structures are emptied.
            lock (this.syncRoot)
            {
                this.table.Clear();
                this.tableRef.Clear();
                this.keys.Clear();
                this.keysReversed.Clear();
            }
        }
        /// <summary>
        /// Removes keyRef from all four dictionaries and returns true only when every lookup and
        /// removal succeeded; an unknown keyRef returns false and changes nothing.
        /// </summary>
        public bool RemoveByRef(TKeyRef keyRef)
        {
            bool result = true;
            lock (this.syncRoot)
            {
                TSortKey sortKey;
                // &= does not short-circuit, so each TryGetValue still runs, but once result is
                // false the blocks it guards are skipped; the final keysReversed.Remove runs
                // whenever this first lookup succeeded.
                if (result &= this.keysReversed.TryGetValue(keyRef, out sortKey))
                {
                    //-----------------------------------------------------------------------------
                    List<TKeyRef> keysRefs;
                    if (result &= this.keys.TryGetValue(sortKey, out keysRefs))
                    {
                        // Matches with tableRef's comparer, so for string keyRefs a spelling in
                        // different case still removes the stored keyRef.
                        result &= keysRefs.RemoveAll(k => this.tableRef.Comparer.Equals(k, keyRef)) > 0;
                        if (result && keysRefs.Count == 0) this.keys.Remove(sortKey);
                    }

                    //-----------------------------------------------------------------------------
                    TValue value;
                    if (result &= this.tableRef.TryGetValue(keyRef, out value))
                    {
                        result &= this.tableRef.Remove(keyRef);
                        List<TValue> values;
                        if (result &= this.table.TryGetValue(sortKey, out values))
                        {
                            // Removes the first value equal to this one, and the sort key is
                            // dropped once its list empties, so Contains and Count see only keys
                            // that still hold values.
                            values.Remove(value);
                            if (values.Count == 0) this.table.Remove(sortKey);
                        }
                    }

                    result &= this.keysReversed.Remove(keyRef);
                }
            }
            return result;
        }

        #endregion
    }
}
