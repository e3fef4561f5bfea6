/*
 * Stores store products in two SyncTable maps, one keyed by product id and one by the payable
 * product's key. Add fills them together and Clear empties them together. Lookups by id or key
 * read straight from the matching map, and GetAllItems builds a fresh list ordered by purchase
 * amount.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Providers.Store;

namespace Drarorel.Multiplayer.Client.Definitions 
{
        public class ProductDefBase
        {
            private SyncTable<string, StoreProduct> items;
            private SyncTable<string, StoreProduct> itemsByKey;

            public ProductDefBase()
            {
                items = new SyncTable<string, StoreProduct>();
                itemsByKey = new SyncTable<string, StoreProduct>();
            }

            public bool IsEmpty()
            {
                return items.Values.Count == 0;
            }

            public void Add(StoreProduct item)
            {
                // A product whose id is already present is ignored: the first one added wins, and
                // the key map is not touched.
                if (!items.ContainsKey(item.ProductId))
                {
                    items.Add(item.ProductId, item);
                    itemsByKey.Add(item.PayableProduct.Key, item);
                }
            }

            public StoreProduct GetItemById(string id)
            {
                return items.GetValue(id);
            }

            public StoreProduct GetItemByKey(string key)
            {
                return itemsByKey.GetValue(key);
            }

            public Collection<StoreProduct> GetAllItems()
            {
                Collection<StoreProduct> sorted = new Collection<StoreProduct>();

                for (int i = 0; i < items.Values.Count; i++)
                {
                    StoreProduct product = items.Values[i];

                    // Insertion sort: the product goes before the first entry whose amount is not
                    // smaller, so ties come out in reverse map order. For example, amounts A5, B3,
                    // C5 give B, C, A.
                    int index = 0;
                    while (index < sorted.Count &&
                           sorted[index].PayableProduct.Purchase.Amount < product.PayableProduct.Purchase.Amount)
                    {
                        index++;
                    }

                    sorted.Insert(index, product);
                }

                return sorted;
            }

            public int Count()
            {
                return items.Count;
            }

            public void Clear()
            {
                // Both the id table and the key table are emptied.
                items.Clear();
                itemsByKey.Clear();
            }
        }
}
