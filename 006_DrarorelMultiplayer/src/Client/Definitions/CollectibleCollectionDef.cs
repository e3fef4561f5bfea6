/*
 * Keeps one process-wide registry of collectible collections keyed by their Int16 ID, created
 * lazily on first access to Instance. Set and Add only insert, so the first entry seen for an ID
 * wins and later duplicates are ignored. Lookups then go by ID or over all values.
 */
using System;
using Drarorel.Multiplayer.Game;
using Drarorel.Collections;
using Drarorel.Multiplayer.Client;

namespace Drarorel.Multiplayer.Client.Definitions
{
    public class CollectibleCollectionDef
    {
        private static CollectibleCollectionDef instance = null;
        private SyncTable<Int16, CollectiblesCollection> items;

        private CollectibleCollectionDef()
        {
            items = new SyncTable<Int16, CollectiblesCollection>();
        }

        public static CollectibleCollectionDef Instance
        {
            get
            {
                return instance ?? (instance = new CollectibleCollectionDef());
            }
        }

        public void Add(CollectiblesCollection item)
        {
            // A duplicate ID is dropped rather than replacing the stored entry, so a collection
            // sent twice keeps its first version.
            if (!items.ContainsKey(item.ID))
            {
                items.Add(item.ID, item);
            }
        }

        public void Set(Collection<CollectiblesCollection> collections)
        {
            for (int i = 0; i < collections.Count; i++)
            {
                Add(collections[i]);
            }
        }

        public CollectiblesCollection GetItemById(Int16 id)
        {
            return items.GetValue(id);
        }

        public Collection<CollectiblesCollection> GetAllItems()
        {
            return items.Values;
        }
    }
}
