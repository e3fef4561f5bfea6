using System;
using System.Collections;
using System.Collections.Generic;

namespace Drarorel.Collections
{
    /// <summary>
    /// Dictionary without locking whose Keys and Values are new collections, and whose GetValue
    /// gives the default for a missing key instead of throwing.
    /// </summary>
    [Serializable]
    public class Table<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public Table() { }
        public Table(int capacity) : base(Math.Max(0, capacity)) { }
        public Table(int capacity, IEqualityComparer<TKey> comparer) : base(Math.Max(0, capacity), comparer) { }
        public Table(IDictionary<TKey, TValue> values) : base(values) { }

        public new Collection<TKey> Keys { get { return new Collection<TKey>(base.Keys); } }
        public new Collection<TValue> Values { get { return new Collection<TValue>(base.Values); } }

        public TValue GetValue(TKey key)
        {
            TValue value;
            return key != null && TryGetValue(key, out value) ? value : default(TValue);
        }
    }

    /// <summary>
    /// Values found both by a primary key and by a secondary reference key (an entity's ID and
    /// its string key). String reference keys compare case-insensitively.
    /// </summary>
    public class Table<TKey, TKeyRef, TValue> : IArray, IEnumerable<TValue>
    {
        private readonly Dictionary<TKey, TValue> table;
        private readonly Dictionary<TKeyRef, TValue> tableRef;

        public Table() : this(10) { }

        public Table(int capacity)
        {
            table = new Dictionary<TKey, TValue>(Math.Max(0, capacity));
            tableRef = new Dictionary<TKeyRef, TValue>(Math.Max(0, capacity), typeof(string) == typeof(TKeyRef) ? (IEqualityComparer<TKeyRef>)(object)StringComparer.OrdinalIgnoreCase : null);
        }

        public int Count { get { return table.Count; } }

        /// <summary>
        /// Sets the value under both keys; a null reference key stores it by the primary key only.
        /// </summary>
        public TValue this[TKey key, TKeyRef keyRef]
        {
            set
            {
                table[key] = value;
                if (keyRef != null) tableRef[keyRef] = value;
            }
        }

        public TValue GetValue(TKey key)
        {
            TValue value;
            return key != null && table.TryGetValue(key, out value) ? value : default(TValue);
        }

        public TValue GetValueByRef(TKeyRef keyRef)
        {
            TValue value;
            return keyRef != null && tableRef.TryGetValue(keyRef, out value) ? value : default(TValue);
        }

        public IEnumerator<TValue> GetEnumerator() { return table.Values.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
