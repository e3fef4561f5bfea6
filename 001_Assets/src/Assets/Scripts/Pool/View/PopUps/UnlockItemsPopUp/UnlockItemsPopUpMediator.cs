/*
 * Shows newly unlocked collectibles as shop item panels, sorted by "buy" price and split between
 * two columns. OnInit finds both column parents, subscribes to the unlocked-collectibles event and
 * wires the back button. The first event creates one ItemPanel view per item, alternating left and
 * right, initializes each panel for shop use and then unsubscribes, so later events add no panels.
 */
using System;
using System.Linq;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.PopUps.CollectionsPopUp;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Products;
using Drarorel.Runtime;
using Drarorel.SDK.Providers;
using Drarorel.SDK.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.UnlockItemsPopUp {
    class UnlockItemsPopUpMediator : ProductsMediator {
        [SerializeField]
        protected GameObject panelsParent1;
        protected GameObject panelsParent2;
        [SerializeField]
        protected int ItemsSortingOrder = 10;

        protected override void OnInit() {
            
            base.OnInit();

            Pool.Observer.AddListener<UnlockedCollectiblesEvent>(HandleData);

            // Both column parents are looked up by child name here, which replaces any value the
            // inspector assigned.
            panelsParent1 = GetChildGameObject("ContentColumn1");
            panelsParent2 = GetChildGameObject("ContentColumn2");

            AttachButtonListener("BackButton", () => Pool.Observer.FireEvent(new BackButtonPressedEvent()));
        }

        private void HandleData(UnlockedCollectiblesEvent e) {
            Pool.Observer.RemoveListener<UnlockedCollectiblesEvent>(HandleData);

            var normalItems = e.NewCollectibles.ToList();
            normalItems.Sort(ShopCollectiblesComparator);

            // Items alternate between columns starting on the left. With five sorted items, items
            // 1, 3 and 5 go to column one and items 2 and 4 to column two.
            var left = true;
            foreach (var item in normalItems) {
                var panel = Pool.UI.CreateCustomView<ItemPanelMediator>(left ? panelsParent1 : panelsParent2, "UI/PopUps/CollectionsPopUp/ItemPanel", false);
                panel.Init(item, ItemPanelMediator.ItemPanelPurpose.Shop);
                left = !left;
            }
        }

        private int ShopCollectiblesComparator(Collectible collectibleA, Collectible collectibleB) { return ProductPriceComparator(collectibleA, collectibleB, "buy");}
    }
}
