/*
 * Stores items in a table keyed by their 16-bit ID. Add keeps the first item seen for an ID and
 * ignores later ones with the same ID, and Set feeds a collection through Add, so existing entries
 * are never replaced or removed.
 */
using System;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Client.Definitions
{
    public abstract class DefBase<TItem> where TItem : IEntity<Int16>
    {
        protected readonly SyncTable<Int16, TItem> items;

        protected DefBase()
        {
            items = new SyncTable<Int16, TItem>();
        }

        public void Add(TItem item)
        {
            if (!items.ContainsKey(item.ID))
            {
                items.Add(item.ID, item);
            }
        }

        public void Set(Collection<TItem> items)
        {
            // The parameter shadows the field here: items[i] reads the passed collection, while
            // Add writes into the table.
            for (int i = 0; i < items.Count; i++)
            {
                Add(items[i]);
            }
        }

        public TItem GetItemById(Int16 id)
        {
            return items.GetValue(id);
        }

        public ReadOnlyCollection<TItem> GetAllItems()
        {
            return items.Values;
        }
    }
}
