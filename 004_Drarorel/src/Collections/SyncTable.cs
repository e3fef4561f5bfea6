using System;
using System.Collections.Generic;

namespace Drarorel.Collections
{
    /// <summary>
    /// Dictionary whose own members take one lock, so threads can share it. Keys and Values are
    /// copies taken under the lock; the indexer and GetValue give the default for a missing key. Calls made
    /// through the dictionary interfaces or the base class bypass the lock.
    /// </summary>
    [Serializable]
    public class SyncTable<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private readonly object syncRoot = new object();

        public SyncTable() { }
        public SyncTable(int capacity) : base(Math.Max(0, capacity)) { }
        public SyncTable(IEqualityComparer<TKey> comparer) : base(comparer) { }
        public SyncTable(int capacity, IEqualityComparer<TKey> comparer) : base(Math.Max(0, capacity), comparer) { }
        public SyncTable(IDictionary<TKey, TValue> values) : base(values ?? new Dictionary<TKey, TValue>()) { }

        public object SyncRoot { get { return syncRoot; } }

        public new TValue this[TKey key]
        {
            get { lock (syncRoot) { TValue v; base.TryGetValue(key, out v); return v; } }
            set { lock (syncRoot) base[key] = value; }
        }

        public new int Count { get { lock (syncRoot) return base.Count; } }

        public new Collection<TKey> Keys { get { lock (syncRoot) return new Collection<TKey>(base.Keys); } }
        public new Collection<TValue> Values { get { lock (syncRoot) return new Collection<TValue>(base.Values); } }

        /// <summary>
        /// Adds the value, or replaces the one the key already has (a registration made again
        /// overrides the earlier one).
        /// </summary>
        public new void Add(TKey key, TValue value)
        {
            lock (syncRoot) base[key] = value;
        }

        public new bool TryAdd(TKey key, TValue value)
        {
            lock (syncRoot) return base.TryAdd(key, value);
        }

        public new bool Remove(TKey key)
        {
            lock (syncRoot) return base.Remove(key);
        }

        public new bool Remove(TKey key, out TValue value)
        {
            lock (syncRoot) return base.Remove(key, out value);
        }

        public new bool ContainsKey(TKey key)
        {
            lock (syncRoot) return base.ContainsKey(key);
        }

        public new bool TryGetValue(TKey key, out TValue value)
        {
            lock (syncRoot) return base.TryGetValue(key, out value);
        }

        public new void Clear()
        {
            lock (syncRoot) base.Clear();
        }

        public TValue GetValue(TKey key)
        {
            TValue value;
            return key != null && TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
