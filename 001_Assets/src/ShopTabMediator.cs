/*
 * Fills one shop tab with item prefabs chosen by its tab index. The Cues tab gets cue packages and
 * the other tabs get coins or cash currency packages. Each item is created under UI and given its
 * package, and cue items are also kept in a list.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Products;
using UnityEngine;

public class ShopTabMediator : TabMediator
{

    /// <summary>
    /// The cast from TabIndex needs the same order as ShopPopUpMediator.ShopTab, so an index of 1
    /// means Coins.
    /// </summary>
    private enum ShopTabs
    {
        Cues,
        Coins,
        Cash
    }

    [Header("Custom Vars")]
    [SerializeField]
    private GameObject CuePrefabMediatorGameObject;
    [SerializeField]
    private GameObject CurrencyPrefabMediator;

    private ShopTabs _currentTab;

    private IList<CueShopItemMediator> cues;

    protected override void OnInit()
    {
        base.OnInit();
        _currentTab = (ShopTabs)TabIndex;
        // An index outside 0 to 2 matches no case and leaves the tab empty.
        switch (_currentTab)
        {
            case ShopTabs.Cues:
                UpdateCues();
                break;
            case ShopTabs.Coins:
                CreateCoinsContent();
                break;
            case ShopTabs.Cash:
                CreateCashContent();
                break;
        }
    }

    void CreateCashContent()
    {
        var cashPacks = Pool.Defs.CashPackages.GetAllItems();
        for (int i = 0; i < cashPacks.Count; i++)
        {
            // Both currency tabs use the same prefab, and the currency passed to Init tells them
            // apart.
            var go = InstantiateChild(CurrencyPrefabMediator, UI.transform);
            go.GetComponent<CurrencyShopItemMediator>()
                .Init(cashPacks[i], CurrencyType.PLD);
        }
    }

    void CreateCoinsContent()
    {
        var coinsPacks = Pool.Defs.CoinsPackages.GetAllItems();
        for (int i = 0; i < coinsPacks.Count; i++)
        {
            var go = InstantiateChild(CurrencyPrefabMediator, UI.transform);
            go.GetComponent<CurrencyShopItemMediator>()
                .Init(coinsPacks[i], CurrencyType.CN);
        }
    }

    void UpdateCues()
    {
        cues = new List<CueShopItemMediator>();
        // Sorting by StarLevel lists lower-star cues first. OrderBy is stable, so cues with equal
        // levels keep their definition order.
        var allCues = Pool.Defs.CuePackages.GetAllItems().OrderBy(c => c.StarLevel).ToList();
        for (int i = 0; i < allCues.Count; i++)
        {
            var cuePackage = allCues[i];
            var prices = cuePackage.Prices;
            // Packages with no price list are skipped, as are null prices. One item is made for
            // each "buy" price, so a package without one gets no item.
            if (prices == null) continue;
            for (int j = 0; j < prices.Count; j++)
            {
                var price = prices[j];
                if (price == null) continue;
                if (price.Deal == "buy")
                {
                    var cueItem = InstantiateChild(CuePrefabMediatorGameObject, UI.transform);
                    var cueMediator = cueItem.GetComponent<CueShopItemMediator>();
                    // This sets the package on the new item, which draws it now if already inited
                    // and otherwise at its own init.
                    cueMediator.InitBy(cuePackage);
                    cues.Add(cueMediator);
                }
            }
        }
    }

    GameObject GetPrefab(ShopTabs tab)
    {
        return tab == ShopTabs.Cues ? CuePrefabMediatorGameObject : CurrencyPrefabMediator;
    }

}
