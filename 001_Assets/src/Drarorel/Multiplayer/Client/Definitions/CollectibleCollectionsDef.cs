using System.Collections.Generic;
using Drarorel.Multiplayer.Game;

namespace Drarorel.Multiplayer.Client.Definitions
{
    /// <summary>
    /// The collectible collections that stages reward (Stage.RewardCollectionID). A collection is
    /// made of the catalogue's collectibles whose CollectionID names it, in the order the
    /// collectibles definition lists them.
    /// </summary>
    public class CollectibleCollectionsDef
    {
        private static CollectibleCollectionsDef instance = null;

        private CollectibleCollectionsDef()
        {
        }

        public static CollectibleCollectionsDef Instance
        {
            get { return instance ?? (instance = new CollectibleCollectionsDef()); }
        }

        /// <summary>
        /// Null when no loaded collectible belongs to the collection.
        /// </summary>
        public CollectiblesCollection GetItemById(short id)
        {
            var order = new List<short>();
            foreach (var collectible in CollectiblesDef.Instance.GetAllItems())
            {
                if (collectible.CollectionID == id)
                {
                    order.Add(collectible.ID);
                }
            }
            return order.Count == 0 ? null : new CollectiblesCollection { ID = id, Order = order.ToArray() };
        }
    }
}
