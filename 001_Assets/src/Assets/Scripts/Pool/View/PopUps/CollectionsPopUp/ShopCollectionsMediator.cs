using System.Collections.Generic;
using System.Linq;
using Drarorel.Multiplayer.Products;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.CollectionsPopUp
{
    /// <summary>
    /// Shop tab of the collections pop-up: lists only priced, enabled, unowned collectibles of the
    /// serialized category.
    /// </summary>
    public class ShopCollectionsMediator : BaseCollectionsTabMediator
    {
        [SerializeField]
        protected CollectibleCategory collectibleCategory;

        /// <summary>
        /// Sorted by level, then by buy price, so the cheapest item of each level comes first.
        /// </summary>
        protected override List<Collectible> UpdatedCollectibleList()
        {
            var result = new List<Collectible>();
            // The buy-price filter must stay ahead of ThenBy, which reads GetPrice("buy").Value
            // and would throw for an unpriced item.
            result = Pool.Defs.Collectibles.GetAllItems()
                .Where(x => Pool.Defs.Collectibles.GetItemById(x.ID).GetPrice("buy") != null) // exclude free stuff
                .Where(x => Pool.Defs.Collectibles.GetItemById(x.ID).Category == collectibleCategory)
                .Where(x => Pool.Model.Inv.GetCollectible(x.ID) == null) // not owned
                .Where(x => x.Enabled) // exclude by enabled flag
                .OrderBy(x => x.Level) // by level from min to max
                .ThenBy(x => x.GetPrice("buy").Value.Amount) // by price from min to max
                .ToList();

            return result;
        }

        protected override void InitPanels()
        {
            // Same filter and order as UpdatedCollectibleList; change both together or the initial
            // list and refreshed list will disagree.
            collectibles = Pool.Defs.Collectibles.GetAllItems()
                .Where(x => Pool.Defs.Collectibles.GetItemById(x.ID).GetPrice("buy") != null) // exclude free stuff
                .Where(x => Pool.Defs.Collectibles.GetItemById(x.ID).Category == collectibleCategory)
                .Where(x => Pool.Model.Inv.GetCollectible(x.ID) == null) // not owned
                .Where(x => x.Enabled) // exclude by enabled flag
                .OrderBy(x => x.Level) // by level from min to max
                .ThenBy(x => x.GetPrice("buy").Value.Amount) // by price from min to max
                .ToList();

            // collectibles must be assigned before the base builds panels from it.
            base.InitPanels();
        }

        protected override ItemPanelMediator InitPanel(Transform parent, Collectible collectible)
        {
            var mediator = base.InitPanel(parent, collectible);
            // Reinitialized with the Shop purpose after the base setup, so shop-specific display
            // applies to every panel.
            mediator.Init(collectible, ItemPanelMediator.ItemPanelPurpose.Shop);
            return mediator;
        }
    }
}
