/*
 * Holds one page of items together with a total count supplied by the caller, and serializes both.
 * The constructor copies only the requested slice of the given collection, so Items and
 * enumeration see just that page while Count keeps the caller's total. A null collection is kept
 * as null and enumerates as empty.
 */
using Drarorel.Serialization;

namespace Drarorel.Results
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using Drarorel.Collections;

    using Drarorel.Serialization;

    #region PagedCollection<T>
    public class PagedCollection<T> : Serializable, IEnumerable<T>
        where T : ISerializable
    {
        protected int count;
        protected Collection<T> items;

        public PagedCollection() { }
        public PagedCollection(int count, Collection<T> items, int page = 0, int pageSize = int.MaxValue)
        {
            this.count = count;
            this.items = items;

            if (items != null)
            {
                var take = Math.Min(items.Count, pageSize);

                // Locks the source collection so its Count and GetRange read the same contents as
                // far as other code that locks on it is concerned.
                lock (items)
                {
                    // Skip is clamped to 0..Count, so a page past the end returns an empty page;
                    // with 5 items, page 3 and pageSize 2 gives skip 5 and no items.
                    var skip = Math.Max(0, Math.Min(items.Count, page * pageSize));

                    // The slice length is the smallest of take, pageSize and what is left after
                    // skip; with 10 items, page 1 and pageSize 3, skip is 3 and items 3 to 5 are
                    // copied into a new collection.
                    this.items = new Collection<T>(items.GetRange(skip, Math.Min(take, Math.Min(pageSize, Math.Max(0, items.Count - skip)))));
                }
            }
        }

        #region IEnumerable
        public IEnumerator<T> GetEnumerator()
        { return (items ?? new Collection<T>()).GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator()
        { return (items ?? new Collection<T>()).GetEnumerator(); }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the total passed to the constructor, not the number of items on this page.
        /// </summary>
        public int Count
        { get { return count; } }

        public Collection<T> Items
        { get { return items; } }
        #endregion

        #region ISerializable
        public override void Serialize(Builder builder)
        {
            builder.Write("count", count);
            builder.WriteCollection("items", items);
        }

        public override void Deserialize(Parser parser)
        {
            count = parser.ReadInt32("count");
            items = parser.Read<Collection<T>>("items");
        }
        #endregion
    }
    #endregion
}
