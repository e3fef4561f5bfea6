/*
 * Drives one bundle offer card in the currency shop. Init stores the store product and copies its
 * profile strings into the view. It sets the "newprice" token of both messages to the formatted
 * price and requests the offer image asynchronously. Pressing the button fires a real-currency
 * purchase request. Transaction-state events lock the button while a transaction is started. The
 * listener added in OnInit is removed in DoDestroy, and Init must run after the view exists
 * because it writes into View fields.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Providers.Store;
using UnityEngine;
using UnityEngine.UI;

public class BundleShopItemMediator : MediatorWithView<BundleShopItemView>
{
    private StoreProduct product;

    #region Mediator methods

    protected override void OnInit()
    {
        this.AttachButtonListener(View.ActionButton.gameObject, HandlePurchase);
        base.OnInit();
        Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
    }

    #endregion

    #region Event listeners

    public void Init(StoreProduct p)
    {
        product = p;

        View.Header.text = p.PayableProduct.Profile.GetString("title");
        View.TextName.text = p.PayableProduct.Profile.GetString("name");
        View.Message1.text = p.PayableProduct.Profile.GetString("message");
        View.Message2.text = p.PayableProduct.Profile.GetString("karelMessage");
        View.Message1.SetLocalTokenValue("newprice", p.FormattedPrice);
        View.Message2.SetLocalTokenValue("newprice", p.FormattedPrice);
        View.ButtonText.text = p.PayableProduct.Profile.GetString("button");

        Pool.Assets.GetSpriteFromUrl(p.PayableProduct.Profile.GetString("image"), ImageLoaded);
    }

    #endregion

    #region UI Handlers

    private void HandlePurchase()
    {
        Debug.Log("<color=aqua>BundleShopItemMediator HandlePurchase " + this.GetHashCode() + "</color>");
        // This repeats the lock set by HandleTransactionStateChange, so a click during a started
        // transaction sends no second request.
        if (View.ActionButton.interactable)
        {
            Pool.Observer.FireEvent(new CurrencyPackageButtonPressedEvent(product, CurrencyType.Real));
        }
    }

    private void HandleTransactionStateChange(TransactionStateChangeEvent e)
    {
        // Any state other than Started makes the button usable again.
        View.ActionButton.interactable = e.state != TransactionStateChangeEvent.State.Started;
    }

    private void ImageLoaded(Sprite sprite)
    {
        // The sprite may arrive after the card was destroyed, and then its view must not be
        // touched.
        if (Destroyed)
            return;

        View.OfferPicture.sprite = sprite;
    }

    #endregion

}
