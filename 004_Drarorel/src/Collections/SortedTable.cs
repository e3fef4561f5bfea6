/*
 * Keeps values grouped under an ordered sort key and also indexes each value by a separate
 * reference key, so a value can be reached through its sort-key group or directly. Four maps are
 * kept in step: table (sort key to values), tableRef (reference key to value), keys (sort key to
 * reference keys) and keysReversed (reference key back to sort key). Add and Insert write all four
 * under syncRoot, and RemoveByRef unwinds them in the same order. String reference keys compare
 * case-insensitively. A small lock-guarded Dictionary subclass follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Drarorel.Collections;

namespace Drarorel.Collections {

    public class SortedTable<TSortKey, TKeyRef, TValue> : IEnumerable<TValue>
        where TSortKey : IComparable

        where TValue : class, IEquatable<TValue>
    {
        private readonly object syncRoot;
        /// <summary>
        /// Sorted by TSortKey, so enumeration and Values walk groups in ascending key order, and
        /// each group keeps the order that Add or Insert gave its entries.
        /// </summary>
        private readonly SortedDictionary<TSortKey, Collection<TValue>> table;
        private readonly Table<TKeyRef, TValue> tableRef;
        private readonly Table<TSortKey, Collection<TKeyRef>> keys;
        private readonly Table<TKeyRef, TSortKey> keysReversed;
	    /// <summary>
	    /// Set only when the key type is string, so the null guards below apply just to string
	    /// keys, and Add and Insert silently ignore a null one.
	    /// </summary>
	    private readonly bool keyNullable;
	    private readonly bool keyRefNullable;

        public SortedTable()
            :this(10)
        {}
        public SortedTable(int capacity)
        {
            if (capacity <= 0) { throw new ArgumentOutOfRangeException("capacity"); }
            syncRoot = new object();
            table = new SortedDictionary<TSortKey, Collection<TValue>>();
            // For string reference keys this is StringComparer.OrdinalIgnoreCase, so "Id" and "ID"
            // address one entry. keysReversed below reuses this comparer so both reference-key
            // maps agree.
            tableRef = new Table<TKeyRef, TValue>(capacity, typeof(string) == typeof(TKeyRef) ? StringComparer.OrdinalIgnoreCase as IEqualityComparer< TKeyRef >: null );
            keys = new Table<TSortKey, Collection<TKeyRef>>();
            keysReversed = new Table<TKeyRef, TSortKey>(capacity, tableRef.Comparer);
            if (typeof(string) == typeof(TSortKey))
            {
                keyNullable = true;
            }
            if (typeof(string) == typeof(TKeyRef))
            {
                keyRefNullable = true;
            }
        }

        /// <summary>
        /// Counts distinct sort keys, not values: two values under one key give 1.
        /// </summary>
        public int Count { get { return table.Count; } }
        /// <summary>
        /// Uses SortedDictionary's indexer, so a missing key throws KeyNotFoundException. GetValue
        /// or TryGetValue avoid that.
        /// </summary>
        public Collection<TValue> this[TSortKey primary] { get { return table[primary]; } }
        public TValue this[TKeyRef secondary] { get { return tableRef[secondary]; } }
	    /// <summary>
	    /// Builds a new flat list on each call by concatenating the groups in sort-key order, so
	    /// changing it does not touch the table.
	    /// </summary>
	    public Collection<TValue> Values
        {
            get
            {
                Collection<TValue> collection = new Collection<TValue>( Math.Max( 1, table.Count ) );
                foreach (Collection<TValue> items in table.Values)
                {
                    collection.AddRange(items);
                }
                return collection;
            }
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            foreach (KeyValuePair<TSortKey, Collection<TValue>> kvp in table)
            {
                foreach (TValue value in kvp.Value)
                {
                    yield return value;
                }
            }
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Contains(TSortKey key)
        {
            if ( keyNullable && key == null ) { return false; }
            return table.ContainsKey(key);
        }
        public bool ContainsByRef(TKeyRef keyRef)
        {
            if (keyRefNullable && keyRef == null) { return false; }
            return tableRef.ContainsKey(keyRef);
        }

        public int CountByKey(TSortKey key)
        {
            if (keyNullable && key == null) { return 0; }
            Collection<TValue> result;
            if (TryGetValue(key, out result) && result != null)
            {
                return result.Count;
            }
            return 0;
        }
        public int IndexOfKeyRef(TSortKey key, TValue value)
        {
            if (keyNullable && key == null) { return -1; }
            Collection<TValue> result;
            return TryGetValue(key, out result) && result != null ? result.IndexOf(value) : -1;
        }
	    /// <summary>
	    /// With throwExIfExists, an existing sort key is rejected too, so only a key's first value
	    /// can be added that way. Without it, a reference key that is already present is moved to
	    /// the new key and value.
	    /// </summary>
	    public void Add(TSortKey key, TKeyRef keyRef, TValue value, bool throwExIfExists = false)
        {
            if (keyNullable && key == null) { return; }
            if (keyRefNullable && keyRef == null) { return; }

		    if ( throwExIfExists && table.ContainsKey(key) )
			    throw new System.ArgumentException( string.Format( "Table already contains key '{0}'", key ) );

		    if ( throwExIfExists && tableRef.ContainsKey(keyRef) )
			    throw new System.ArgumentException( string.Format( "Table already contains keyRef '{0}'", keyRef ) );

		    if ( throwExIfExists && keysReversed.ContainsKey(keyRef ) )
			    throw new System.ArgumentException( string.Format( "Table already contains keyRef '{0}'", keyRef ) );

		    if ( throwExIfExists && keys.ContainsKey(key) )
			    throw new System.ArgumentException( string.Format( "Table already contains key '{0}'", key ) );

		    lock ( syncRoot )
            {
                // Re-adding a known reference key first removes its old value and its sort-key
                // link, so the key ends up under only the new sort key.
                if ( keysReversed.ContainsKey(keyRef) )
                    RemoveByRef(keyRef);

                Collection<TValue> values;
                if (!table.TryGetValue(key, out values))
                {
                    values = new Collection<TValue>();
				    table.Add(key, values);
                }
			    values.Add(value);

			    TValue prevValue;

			    if ( !tableRef.TryGetValue(keyRef, out prevValue) )
				    tableRef.Add(keyRef, value);
			    else
				    tableRef[keyRef] = value;

			    if ( !keysReversed.ContainsKey(keyRef) )
				    keysReversed.Add(keyRef, key);
			    else
				    keysReversed[keyRef] = key;

			    Collection<TKeyRef> keyRefs;
			    if ( !keys.TryGetValue(key, out keyRefs) )
			    {
				    keyRefs = new Collection<TKeyRef>();
				    keys.Add(key, keyRefs);
			    }
			    keyRefs.Add(keyRef);
		    }
	    }
        /// <summary>
        /// Works like Add, but places the value at position within its sort-key group.
        /// </summary>
        public void Insert(TSortKey key, TKeyRef keyRef, TValue value, int position, bool throwExIfExists = false)
        {
            if (keyNullable && key == null) { return; }
            if (keyRefNullable && keyRef == null) { return; }

            // This bound is checked against Count, the number of distinct sort keys.
            if (throwExIfExists && position > this.Count)
                throw new System.ArgumentException(string.Format("Cannot insert keyRef to position '{0}'. key '{1}' only has '{2}' items", position, key, this.Count));

            if (throwExIfExists && table.ContainsKey(key))
                throw new System.ArgumentException(string.Format("Table already contains key '{0}'", key));

            if (throwExIfExists && tableRef.ContainsKey(keyRef))
                throw new System.ArgumentException(string.Format("Table already contains keyRef '{0}'", keyRef));

            if (throwExIfExists && keysReversed.ContainsKey(keyRef))
                throw new System.ArgumentException(string.Format("Table already contains keyRef '{0}'", keyRef));

            if (throwExIfExists && keys.ContainsKey(key))
                throw new System.ArgumentException(string.Format("Table already contains key '{0}'", key));

            lock (syncRoot)
            {
                if ( keysReversed.ContainsKey(keyRef) )
                    RemoveByRef(keyRef);

                Collection<TValue> values;
                if (!table.TryGetValue(key, out values))
                {
                    values = new Collection<TValue>();
                    table.Add(key, values);
                }
                // A position past the group's end appends, and a negative position goes to the
                // front. Example: in a group of 3, position 5 appends at index 3 and position -2
                // inserts at index 0.
                if (values.Count > position)
                    values.Insert(position < 0 ? 0 : position, value);
                else
                    values.Add(value);

                TValue prevValue;
                if (!tableRef.TryGetValue(keyRef, out prevValue))
                    tableRef.Add(keyRef, value);
                else
                    tableRef[keyRef] = value;

                // Plain Add is used here because any earlier entry for keyRef was removed by
                // RemoveByRef above.
                keysReversed.Add(keyRef, key);

                Collection<TKeyRef> keyRefs;
                if (!keys.TryGetValue(key, out keyRefs))
                {
                    keyRefs = new Collection<TKeyRef>();
                    keys.Add(key, keyRefs);
                }
                keyRefs.Add(keyRef);
            }
        }

        /// <summary>
        /// Returns the default value instead of throwing when the key is absent.
        /// </summary>
        public Collection<TValue> GetValue(TSortKey key)
        {
            Collection<TValue> value;
            this.TryGetValue(key, out value);
            return value;
        }
	    public bool TryGetValue(TSortKey key, out Collection<TValue> value)
        {
            return table.TryGetValue(key, out value);
        }
	    public TValue GetValueByRef(TKeyRef keyRef)
        {
            TValue value;
            this.TryGetValueByRef(keyRef, out value);
            return value;
        }
	    public bool TryGetValueByRef(TKeyRef keyRef, out TValue value)
        {
            return tableRef.TryGetValue(keyRef, out value);
        }

	    public void Clear()
        {
            lock ( syncRoot )
            {
                table.Clear();
                tableRef.Clear();
                keys.Clear();
                keysReversed.Clear();
            }
        }

	    /// <summary>
	    /// Returns true only if every step found and removed its entry. Because &amp;= on bool
	    /// evaluates both sides, each lookup still runs, but once result is false the later if
	    /// blocks are skipped. The final keysReversed.Remove runs whenever the reverse link
	    /// existed.
	    /// </summary>
	    public bool RemoveByRef(TKeyRef keyRef)
        {
            bool result = true;
            lock ( syncRoot )
            {
                TSortKey primary;

                if( result &= keysReversed.TryGetValue(keyRef, out primary) )
                {
                    Collection<TKeyRef> keyRefs;

                    if( result &= keys.TryGetValue(primary, out keyRefs) )
                    {
                        // Removes every copy of keyRef from the group's key list using tableRef's
                        // comparer. The group's entry in keys is dropped once that list is empty.
                        result &= keyRefs.RemoveAll( k => tableRef.Comparer.Equals( k, keyRef ) ) > 0;
                        if ( result && keyRefs.Count == 0   )
                            keys.Remove( primary );
                    }

                    TValue value;

                    if ( result &= tableRef.TryGetValue(keyRef, out value) )
                    {
                        result &= tableRef.Remove(keyRef);
                        Collection<TValue> values;

                        if ( result &= table.TryGetValue(primary, out values) )
                        {
                            // Removes by value equality through IEquatable. The sort-key group is
                            // deleted when it becomes empty, so Contains then reports false for
                            // that key.
                            values.Remove( value );
                            if (values.Count == 0)
                                table.Remove( primary );
                        }
                    }

                    result &= keysReversed.Remove(keyRef);
                }
            }
            return result;
        }
    }
}

namespace Drarorel.Collections
{
    /// <summary>
    /// Dictionary whose TryAdd takes a private lock around Add. The other inherited members are not
    /// locked.
    /// </summary>
    public class SyncDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private readonly object syncRoot = new object();

        public SyncDictionary()
        {}

        /// <summary>
        /// Delegates to Dictionary.Add, so a duplicate key throws ArgumentException rather than
        /// returning.
        /// </summary>
        public void TryAdd(TKey key, TValue value)
        {
            lock ( syncRoot )
            {
                base.Add( key, value );
            }
        }


    }
}
