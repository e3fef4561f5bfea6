/*
 * Lists the coins or cash packages of one shop tab as a column of item tiles. OnInit reads the tab
 * index once to decide which catalog the tab shows, builds one CurrencyShopItemMediator per store
 * product, and starts listening for PayablesLoadedEvent. RefreshContent destroys every tile and
 * builds them again from the current catalog. It runs on that event and when the shop popup sees a
 * sale end.
 */
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Providers.Store;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp
{
    using Pool = Assets.Scripts.Pool;
    public class CurrencyShopTabMediator : ColumnTabMediator
    {
        /// <summary>
        /// Instantiated once per product; the prefab must carry a CurrencyShopItemMediator.
        /// </summary>
        [SerializeField]
        [Header("Custom Vars")]
        private GameObject CurrencyPrefabMediator;

        private CurrencyShopPopUpMediator.ShopTab currentMenuTab;

        private List<CurrencyShopItemMediator> currencyItems;

        private Collection<StoreProduct> items;

        protected override void OnInit()
        {
            base.OnInit();

            currentMenuTab = (CurrencyShopPopUpMediator.ShopTab) TabIndex;

            CreateContent();

            Pool.Pool.Observer.AddListener<PayablesLoadedEvent>(HandlePayablesLoaded);
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();

            Pool.Pool.Observer.RemoveListener<PayablesLoadedEvent>(HandlePayablesLoaded);

            foreach (var item in currencyItems)
            {
                item.Destroy();
            }
        }

        private void HandlePayablesLoaded(PayablesLoadedEvent e)
        {
            RefreshContent();
        }

        public void RefreshContent()
        {
            foreach (var item in currencyItems)
            {
                item.Destroy();
            }
            // CreateContent replaces the list anyway; clearing drops references to the destroyed
            // tiles.
            currencyItems.Clear();

            CreateContent();
         }

        private void CreateContent()
        {
            currencyItems = new List<CurrencyShopItemMediator>();
            // Tabs other than Coins and Cash get an empty tile list.
            switch (currentMenuTab)
            {
                case CurrencyShopPopUpMediator.ShopTab.Coins:
                    items = Pool.Pool.Defs.CoinsPackages.GetAllItems();

                    CreateContent(CurrencyType.Coins);
                    break;

                case CurrencyShopPopUpMediator.ShopTab.Cash:
                    items = Pool.Pool.Defs.CashPackages.GetAllItems();

                    CreateContent(CurrencyType.Cash);
                    break;

            }
        }

        private void CreateContent(CurrencyType type)
        {
            for (var i = 0; i < items.Count; i++)
            {
                var instance = InstantiateColumnChild(CurrencyPrefabMediator);
                var mediator = instance.GetComponent<CurrencyShopItemMediator>();
                // Product and currency are handed over right after instantiation; the tile reads
                // them in its own OnInit.
                mediator.Init(items[i], type);
                currencyItems.Add(mediator);
            }
        }

        public override void Reset()
        {
            base.Reset();
            if (UI != null)
            {
                var rects = UI.GetComponent<ScrollRect>();
                if (rects != null)
                {
                    // In a ScrollRect a vertical position of 1 is the top, so after a reset the
                    // list starts at the first package.
                    rects.verticalNormalizedPosition = 1;
                }
            }
        }
    }
}
