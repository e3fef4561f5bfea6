/*
 * Lazily created single instance that stores Cue definitions in a table keyed by short ID, filled
 * through Add and queried by ID or in full.
 */
namespace Drarorel.Multiplayer.Client.Definitions
{
    public class CuesDef
    {
        private static CuesDef instance = null;
        private Drarorel.Collections.SyncTable<short, Drarorel.Multiplayer.Products.Cue> items;

        private CuesDef()
        {
            items = new Collections.SyncTable<short, Products.Cue>();
        }

        public static CuesDef Instance
        {
            get
            {
                // The null-coalescing assignment builds the instance only on the first read and
                // returns the stored one on every later read.
                return instance ?? (instance = new CuesDef());
            }
        }

        public void Add(Drarorel.Multiplayer.Products.Cue item)
        {
            if (!items.ContainsKey(item.ID))
            { items.Add(item.ID, item); }
        }
        public Drarorel.Multiplayer.Products.Cue GetItemById(short id)
        {
            return items.GetValue(id);
        }

        public Drarorel.Collections.Collection<Drarorel.Multiplayer.Products.Cue> GetAllItems()
        {
            return items.Values;
        }

    }

}
