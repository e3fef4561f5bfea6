/*
 * Fills the bundle tab with one BundleShopItemMediator per bundle the owner can buy with the
 * current inventory. OnInit finds the content parent and then builds the content. A
 * PayablesLoadedEvent rebuilds the content from scratch, after every existing item is destroyed.
 * DoDestroy removes the listener and destroys the items it created.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using System.Collections.Generic;
using UnityEngine;

public class BundleTabMediator : TabMediator
{
    /// <summary>
    /// This prefab is instantiated once per bundle and must carry a BundleShopItemMediator
    /// component.
    /// </summary>
    [SerializeField]
    [Header("Custom Vars")]
    private GameObject CurrencyPrefabMediator;

    #region Private fields

    private Transform contentParent;
    private List<BundleShopItemMediator> bundleItems;

    #endregion

    #region Mediator methods

    protected override void OnInit()
    {
        this.contentParent = GetComponentFromChildWithName<Transform>("ContentsParent");
        base.OnInit();
        CreateContent();
        Pool.Observer.AddListener<PayablesLoadedEvent>(HandlePayablesLoaded);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        Pool.Observer.RemoveListener<PayablesLoadedEvent>(HandlePayablesLoaded);
        foreach (BundleShopItemMediator item in bundleItems)
        {
            item.Destroy();
        }
    }

    #endregion

    #region Event handlers

    void HandlePayablesLoaded(PayablesLoadedEvent e)
    {
        foreach (BundleShopItemMediator item in bundleItems)
        {
            item.Destroy();
        }
        // The list is cleared after the destroy loop so that no destroyed mediator stays
        // referenced, and then CreateContent replaces it.
        bundleItems.Clear();
        CreateContent();
    }

    #endregion

    #region Private methods

    private void CreateContent()
    {
        // A new list is made on each call, so callers must destroy the previous items first.
        // Otherwise their objects remain under the content parent without being tracked.
        bundleItems = new List<BundleShopItemMediator>();

        var bundles = Pool.Defs.BundlePackages.GetBuyableBundles(Pool.Model.Owner, Pool.Model.Inv);

        for (int i = 0; i < bundles.Count; i++)
        {
            var shopItem = InstantiateChild(CurrencyPrefabMediator, contentParent).GetComponent<BundleShopItemMediator>();
            // The view is created before Init because Init writes into the View fields.
            shopItem.CreateView<BundleShopItemMediator>();
            shopItem.Init(bundles[i]);
            bundleItems.Add(shopItem);
        }
    }

    #endregion
}
