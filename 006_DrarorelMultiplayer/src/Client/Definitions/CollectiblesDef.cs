/*
 * Keeps one process-wide registry of Collectible definitions keyed by their short ID, created on
 * first access to Instance; callers fill it with Add and read it back by ID or as a whole.
 */
namespace Drarorel.Multiplayer.Client.Definitions
{
    public class CollectiblesDef
    {
        private static CollectiblesDef instance = null;
        private Drarorel.Collections.SyncTable<short, Drarorel.Multiplayer.Products.Collectible> items;

        private CollectiblesDef()
        {
            items = new Collections.SyncTable<short, Products.Collectible>();
        }

        public static CollectiblesDef Instance
        {
            get
            {
                return instance ?? (instance = new CollectiblesDef());
            }
        }

        /// <summary>
        /// A second item whose ID is already present is ignored, so the first one added for each ID
        /// is the one kept.
        /// </summary>
        public void Add(Drarorel.Multiplayer.Products.Collectible item)
        {
            if (!items.ContainsKey(item.ID))
            { items.Add(item.ID, item); }
        }
        public Drarorel.Multiplayer.Products.Collectible GetItemById(short id)
        {
            return items.GetValue(id);
        }

        public Drarorel.Collections.Collection<Drarorel.Multiplayer.Products.Collectible> GetAllItems()
        {
            return items.Values;
        }

    }

}
