/*
 * Lists the collectibles the player owns, sorted by level and then by buy price, and sets each
 * panel up as an owned item.
 */
using System.Collections.Generic;
using System.Linq;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;

namespace Assets.Scripts.Pool.View.PopUps.CollectionsPopUp
{
    public class MyCollectionsTabMediator : BaseCollectionsTabMediator
    {
        protected override List<Collectible> UpdatedCollectibleList()
        {
            List<Collectible> collectiblesList = new List<Collectible>();
            foreach (KeyValuePair<short, Collectible> pair in Pool.Model.Inv.GetCollectibles())
                collectiblesList.Add(pair.Value);

            // An item with no buy price gets a null key, which the default ordering places before
            // any amount at the same level.
            collectiblesList = collectiblesList.OrderBy(x => x.Level)
                .ThenBy(x => x.GetPrice("buy")?.Value.Amount).ToList();

            return collectiblesList;
        }

        /// <summary>
        /// The base creates the view, and Init with MyItem hides the shop controls and wires the
        /// Examine button.
        /// </summary>
        protected override ItemPanelMediator InitPanel(UnityEngine.Transform parent, Collectible collectible)
        {
            var itemMediator = base.InitPanel(parent, collectible);
            itemMediator.Init(collectible, ItemPanelMediator.ItemPanelPurpose.MyItem);

            return itemMediator;
        }
    }
}
