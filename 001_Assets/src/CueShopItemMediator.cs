/*
 * Shows one cue package as a shop item and buys it. InitBy stores the package and, once the
 * mediator is inited, draws the name and one price block. OnInit finds the child widgets and then
 * calls InitBy with the stored package. Buying queues a command, opens a loading popup and waits
 * for CueAddedEvent, which opens a cue-received popup.
 */
using System.Linq;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.Commands.Platform;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using UnityEngine.UI;

public class CueShopItemMediator : BaseMediator
{

    private CuePackage _cuePackage;

    private Image image;
    private GameObject PriceCash;
    private GameObject PriceCoins;
    private GameObject LimitedTimeOffer;
    private GameObject Discount;
    private Text CueName;
    private Text CoinsPrice;
    private Text CashPrice;
    private Button buyButton;

    void HandlePurchase()
    {

        var cmd = new BuyCuePackageCmd(_cuePackage);
        // The loading popup and the listener are set up only when the command can run, but the
        // command is queued either way.
        if (cmd.CanExecute())
        {
            Pool.UI.CreatePopUp<LoadingScreenPopUpMediator>();
            Pool.Observer.AddListener<CueAddedEvent>(OnPurchasedCue);
        }
        Pool.CmdQueue.Add(cmd);

        PoolAnalitics.LogGameUiAction("shop", "cue-package", _cuePackage.ID);
    }

    void OnPurchasedCue(CueAddedEvent cue)
    {
        // Removing the listener first means one event opens only one popup for this purchase.
        Pool.Observer.RemoveListener<CueAddedEvent>(OnPurchasedCue);
        var popupCue = Pool.UI.CreatePopUp<CueReceivedPopUpMediator>();
        popupCue.HandleCueAdded(cue);
    }

    protected override void OnInit()
    {
        base.OnInit();
        AttachButtonListener("ButtonBuy", HandlePurchase);
        image = this.GetComponentFromChildWithName<Image>("ImageItem");
        // This reads _cuePackage before InitBy runs below, so an earlier InitBy call must already
        // have stored the package.
        image.sprite = Pool.Assets.GetSpriteFromCollection("Items/Shop/shopitem_cuesbasic", _cuePackage.Key);
        PriceCash = GetChildGameObject("Cash");
        PriceCoins = GetChildGameObject("Coins");
        CashPrice = GetTextField("TextAmountOfCash");
        CoinsPrice = GetTextField("TextAmountOfCoins");
        CueName = GetTextField("TextName");
        LimitedTimeOffer = GetChildGameObject("LimitedTimeOffer");
        LimitedTimeOffer.SetActive(false);
        Discount = GetChildGameObject("Discount");
        Discount.SetActive(false);
        InitBy(_cuePackage);
    }

    public void InitBy(CuePackage cp)
    {
        _cuePackage = cp;

        // Before init the widgets have not been looked up, so only the package is stored and
        // OnInit draws it later.
        if (!Inited) return;
        // Single needs exactly one "buy" price, and throws if there is none or more than one.
        var price = _cuePackage.Prices.Single(p => p.Deal == "buy");
        var isCoinsPrice = price.Value.Currency == CurrencyType.CN;
        PriceCash.SetActive(!isCoinsPrice);
        PriceCoins.SetActive(isCoinsPrice);
        CueName.text = _cuePackage.Name;

        if (isCoinsPrice)
        {
            CoinsPrice.text = price.Value.Amount.ToString();
        }
        else
        {
            CashPrice.text = price.Value.Amount.ToString();
        }
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        Pool.Observer.RemoveListener<CueAddedEvent>(OnPurchasedCue);
    }
}
