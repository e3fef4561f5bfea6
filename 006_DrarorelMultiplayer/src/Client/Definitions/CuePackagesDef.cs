/*
 * Holds a single shared table of CuePackage definitions keyed by short ID, built the first time
 * Instance is read; Add fills it and the two getters read from it.
 */
namespace Drarorel.Multiplayer.Client.Definitions
{
    public class CuePackagesDef
    {
        private static CuePackagesDef instance = null;
        private Drarorel.Collections.SyncTable<short, Drarorel.Multiplayer.Products.CuePackage> items;

        private CuePackagesDef()
        {
            items = new Collections.SyncTable<short, Products.CuePackage>();
        }

        public static CuePackagesDef Instance
        {
            get
            {
                return instance ?? (instance = new CuePackagesDef());
            }
        }

        /// <summary>
        /// Add keeps the first package seen for an ID and skips later ones with the same ID without
        /// any error.
        /// </summary>
        public void Add(Drarorel.Multiplayer.Products.CuePackage item)
        {
            if (!items.ContainsKey(item.ID))
            { items.Add(item.ID, item); }
        }
        public Drarorel.Multiplayer.Products.CuePackage GetItemById(short id)
        {
            return items.GetValue(id);
        }

        public Drarorel.Collections.Collection<Drarorel.Multiplayer.Products.CuePackage> GetAllItems()
        {
            return items.Values;
        }

    }

}
