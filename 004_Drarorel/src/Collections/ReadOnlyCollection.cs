using System;
using System.Collections;
using System.Collections.Generic;
using Drarorel.Serialization;

namespace Drarorel.Collections
{
    /// <summary>
    /// Marks a list that the builders and parsers write and read as a plain array of its items,
    /// not through Serialize and Deserialize.
    /// </summary>
    public interface ISerializableCollection : ISerializable { }

    /// <summary>
    /// A list handed out as a result: tables return their keys and values as a new one, so
    /// changing it does not change the table. A null source gives an empty list.
    /// </summary>
    [Serializable]
    public class ReadOnlyCollection<T> : List<T>, ISerializableCollection
    {
        public ReadOnlyCollection() { }
        public ReadOnlyCollection(int capacity) : base(Math.Max(0, capacity)) { }
        public ReadOnlyCollection(IEnumerable<T> items) : base(items ?? new T[0]) { }

        /// <summary>
        /// Converts every item into a new collection, in order.
        /// </summary>
        public Collection<TResult> To<TResult>(Func<T, TResult> converter)
        {
            var result = new Collection<TResult>(this.Count);
            foreach (T item in this) result.Add(converter(item));
            return result;
        }

        public List<T> ToList()
        {
            return new List<T>(this);
        }

        // The serializers write the items themselves (ISerializableCollection), never these.
        void ISerializable.Serialize(Builder builder) { throw new NotSupportedException("Collections are written as arrays by the builder."); }
        void ISerializable.Deserialize(Parser parser) { throw new NotSupportedException("Collections are read as arrays by the parser."); }
    }

    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty(this ICollection collection)
        {
            return collection == null || collection.Count == 0;
        }

        public static bool IsNotNullOrEmpty(this ICollection collection)
        {
            return collection != null && collection.Count > 0;
        }

        /// <summary>
        /// Indexes the entities by ID and by key. A later entity with the same ID or key replaces
        /// the earlier one.
        /// </summary>
        public static Table<TID, string, T> To<TID, T>(this ReadOnlyCollection<T> items) where T : class, IEntity<TID> where TID : IComparable, IFormattable, IConvertible
        {
            var table = new Table<TID, string, T>(items == null ? 0 : items.Count);
            if (items != null)
            {
                foreach (T item in items)
                {
                    if (item != null) table[item.ID, item.Key] = item;
                }
            }
            return table;
        }
    }
}
