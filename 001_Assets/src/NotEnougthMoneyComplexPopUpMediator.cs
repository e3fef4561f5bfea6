/*
 * Shows a modal pop-up offering a store package when the player lacks money. Init stores the
 * missing amount and picks the cheapest package larger than it. It then shows the header and
 * product panels for that currency and fills the texts. Buy disables both buttons, fires
 * BuyQuickPackageButtonPressedEvent with the package and closes. Back, or the default close, fires
 * RefuseQuickPackageButtonPressedEvent and closes. SetUpView finds every element by name under the
 * UI child "NoMoneyShop".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Pool;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.FriendDialogs;
using Drarorel.ClientSDK.Localization;
using Drarorel.SDK.Providers;
using Drarorel.Utilities;
using UnityEngine.UI;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.Multiplayer;

public class NotEnougthMoneyComplexPopUpMediator : BaseMediator, IModalPopUp
{
    private Text txtPrice;
    private Text txtResourceCost;
    private LocalizableText txtHeader;
    private LocalizableText txtQuestion;
    private Button buttonBack;
    private Button buttonBuy;
    
    private StoreProduct product;

    private Money missingMoney;
	
	public ModalPopUpSeverity Severity
    {
        get { return ModalPopUpSeverity.Low; }
    }

    protected override void PreInit()
    {
        base.PreInit();
		
        // Parents the pop-up under the special pop-up parent instead of the default one.
        UIParent = Pool.UI.SpecialPopUpParent.transform;        
    }

    public void Init(Money money)
    {
        missingMoney = money;
        // May be null when no package exceeds the missing amount; SetTexts and HandleBuyCoins then
        // return early.
        product = FindBestFitProduct();

        SetUpView();
        SetTexts();
    }

    protected override void OnInit()
    {
        base.OnInit();

        AttachButtonListener("BackButton", HandleBackButton);
        AttachButtonListener("ShopButton",HandleBuyCoins);
    }

    private void SetUpView()
    {
        var mainObjectTrans = UI.transform.FindChild("NoMoneyShop");
        var hcTextHeaderTrans = mainObjectTrans.FindChild("HeaderFrameCash");
        var sftTextHeaderTrans = mainObjectTrans.FindChild("HeaderFrameCoins");

        //activate panel for given resource
        sftTextHeaderTrans.gameObject.SetActive(missingMoney.Currency == CurrencyType.Soft);
        // Exactly one header is active, chosen by the missing currency; the same rule applies to
        // the product panels below.
        hcTextHeaderTrans.gameObject.SetActive(missingMoney.Currency == CurrencyType.Hard);

        var activeTextHeaderTrans = missingMoney.Currency == CurrencyType.Hard ? hcTextHeaderTrans : sftTextHeaderTrans;


        var hcMoneyProductTrans = mainObjectTrans.FindChild("ProductCash");
        var sftMoneyProductTrans = mainObjectTrans.FindChild("ProductCoins");

        //activate panel for given resource
        sftMoneyProductTrans.gameObject.SetActive(missingMoney.Currency == CurrencyType.Soft);
        hcMoneyProductTrans.gameObject.SetActive(missingMoney.Currency == CurrencyType.Hard);

        var activeProductTrans = missingMoney.Currency == CurrencyType.Hard ? hcMoneyProductTrans : sftMoneyProductTrans;


        //texts
        txtResourceCost = mainObjectTrans.FindChild("ShopButton").GetComponentInChildren<Text>();
        // The amount text comes from the active product panel, so it matches the missing currency.
        txtPrice = activeProductTrans.GetComponentInChildren<Text>();
        txtHeader = activeTextHeaderTrans.GetComponentInChildren<LocalizableText>();
        txtQuestion = mainObjectTrans.FindChild("MsgText").GetComponent<LocalizableText>();

        //buttons
        buttonBack = mainObjectTrans.FindChild("BackButton").GetComponent<Button>();
        buttonBuy = mainObjectTrans.FindChild("ShopButton").GetComponentInChildren<Button>();
    }

    private void SetTexts()
    {
        if (product == null)
            return;

        txtResourceCost.text = product.FormattedPrice;

        var playerRank = Pool.Defs.XpValues.GetRankById(Pool.Model.Owner.Rank);
        // The rank bonus is a percentage: IncreaseSC for soft-currency packages and IncreaseHC
        // otherwise.
        var resourcePercentBonus = product.PayableProduct.Purchase.Currency == CurrencyType.Soft ? playerRank.IncreaseSC : playerRank.IncreaseHC;
        var price = product.PayableProduct.Purchase.Amount;
        // Rounds the bonus up. For example, 999 with a 15% bonus gives 149.85, which rounds to
        // 150, for a total of 1149.
        price += (int)Math.Ceiling(price * (resourcePercentBonus/100f));

        txtPrice.text = price.ToString();
        
        if (missingMoney.Currency == CurrencyType.Hard)
        {
            // For hard currency the header gets this fixed token; for soft currency it keeps its
            // text and gets the missing amount as "amount".
            txtHeader.text = "PopUps/NotEnougthMoneyPopUp/NotEnougthMoneyPopUp/MsgHeaderNoCashShop";
        }
        else
        {
            txtHeader.SetLocalTokenValues(new Dictionary<string, string> { { "amount", missingMoney.Amount.ToString() } });
        }
        
        // The package profile's "name" value is looked up as a text token before filling the
        // question.
        var productName = ProviderContainer.GetText().GetText(product.PayableProduct.Profile.GetString("name"));
        txtQuestion.SetLocalTokenValues(new Dictionary<string, string>
        {
            {"product", productName},
            {"price", product.FormattedPrice}
        });
    }

    private void HandleBuyCoins()
    {
        if (product == null)
            return;

        // Both buttons are disabled before the event fires, so the pop-up cannot be clicked again.
        buttonBack.interactable = false;
        buttonBuy.interactable = false;        
        Pool.Observer.FireEvent(new BuyQuickPackageButtonPressedEvent(product));
        Destroy();
    }

    private void HandleBackButton()
    {
        Pool.Observer.FireEvent(new RefuseQuickPackageButtonPressedEvent());
        Destroy();
    }

    public void CloseWithDefaultAction()
    {
        // Closing by default counts as refusing the package.
        HandleBackButton();
    }

    private StoreProduct FindBestFitProduct()
    {
        Drarorel.Collections.Collection<StoreProduct> products = null;

        if (missingMoney.Currency == CurrencyType.Hard)
            products = Pool.Defs.CashPackages.GetAllItems();
        if (missingMoney.Currency == CurrencyType.Soft)
            products = Pool.Defs.CoinsPackages.GetAllItems();

        // Needs a package strictly larger than the missing amount. For example, missing 300 with
        // packages 250, 300 and 500 picks 500, and a null result is handled by the callers.
        var product = products.Where(p => p.PayableProduct.Purchase.Amount > missingMoney.Amount).OrderBy(p => p.PayableProduct.Purchase.Amount).FirstOrDefault();
        return product;
    }
}
