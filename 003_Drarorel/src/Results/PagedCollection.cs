/*
 * Holds one page of items together with a total count. The constructor keeps count as given and
 * replaces items with a copy of a single page, taken while holding a lock on the source list.
 * Enumerating a null items yields nothing, and serialization writes count and items by name.
 */
using Drarorel.Collections;
using Drarorel.Serialization;

using System;
using System.Collections;
using System.Collections.Generic;

namespace Drarorel.Results
{
    public class PagedCollection<T> : Serializable, IEnumerable<T> where T : ISerializable
    {
        protected int count;
        protected Collection<T> items;

        public PagedCollection() { }

        /// <summary>
        /// Count is stored as passed, not taken from items, so it can describe the full set.
        /// </summary>
        public PagedCollection(int count, Collection<T> items, int pageSize = Int32.MaxValue, int page = 0)
        {
            this.count = count;
            this.items = items;

            if (items != null)
            {
                // The page never exceeds the list length or the page size.
                int take = Math.Min(items.Count, pageSize);
                lock (items)
                {
                    // Start is clamped to the end of the list, so a page past the end returns
                    // nothing; e.g. 5 items, pageSize 2, page 4 gives start 5 and no items.
                    int start = Math.Max(0, Math.Min(items.Count, page * pageSize));
                    // E.g. 5 items, pageSize 2, page 1 give start 2 and 2 items; page 2 gives
                    // start 4 and 1 item.
                    this.items = new Collection<T>(
                        items.GetRange(
                            start,
                            Math.Min(
                                take,
                                Math.Min(pageSize, Math.Max(0, items.Count - start)))));
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (this.items ?? new Collection<T>()).GetEnumerator();
        }

        public int Count { get { return this.count; } }

        public List<T> Items { get { return this.items; } }

        public IEnumerator<T> GetEnumerator()
        {
            return (this.items ?? new List<T>()).GetEnumerator();
        }

        public override void Serialize(Builder builder)
        {
            builder.Write("count", this.count);
            builder.WriteCollection("items", this.items);
        }

        public override void Deserialize(Parser parser)
        {
            this.count = parser.ReadInt32("count");
            this.items = parser.Read<Collection<T>>("items");
        }
    }
}
