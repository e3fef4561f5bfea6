using Drarorel.ClientSDK.Localization;
using UnityEngine;
using Drarorel.Multiplayer.Content;
using UnityEngine.UI;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;

/// <summary>
/// Shows the entry price of the wheel-of-fortune minigame. OnInit looks up the price texts and
/// currency icons, hides all three icons, and then SetMinigame shows either the stars price with
/// its icon or the hard-currency price with the cash icon. The coin icon and the soft-currency
/// price text are found here but never shown.
/// </summary>
public class WheelOfFortuneUIMediator : BaseMediator {
    private Image CashImage;
    private Image CoinsImage;
    private Image StarsImage;
    private Text PriceText;
    private Text PriceHCText;
    private Text PriceSCText;
    private LocalizableText InfoText;
    
    /// <summary>
    /// World position of the PaymentTarget child, read once in OnInit.
    /// </summary>
    public Vector3 PaymentTarget;
    
    protected override void OnInit() {
        base.OnInit();

        CashImage = this.GetComponentFromChildWithName<Image>("CurrencyCash");
        CoinsImage = this.GetComponentFromChildWithName<Image>("CurrencyCoins");
        StarsImage = this.GetComponentFromChildWithName<Image>("CurrencyStars");
        PriceText = this.GetComponentFromChildWithName<Text>("TextPrice");
        PriceHCText = this.GetComponentFromChildWithName<Text>("TextPriceHC");
        PriceSCText = this.GetComponentFromChildWithName<Text>("TextPriceSC");
        InfoText = this.GetComponentFromChildWithName<LocalizableText>("TextInfo");
        
        PaymentTarget = GetChildGameObject("PaymentTarget").transform.position;

        CashImage.gameObject.SetActive(false);
        CoinsImage.gameObject.SetActive(false);
        StarsImage.gameObject.SetActive(false);

        // The "stars" token in the info text is set to an empty string.
        InfoText.SetLocalTokenValue("stars", string.Empty);

        SetMinigame();
    }

    private void SetMinigame() {
        Minigame game = Pool.Defs.Minigames.GetMinigame(MinigameTypes.WheelOfFortune);
        // Owning at least EntryStars selects the stars price: with EntryStars 5, an owner with 5
        // stars sees the stars price and one with 4 sees the EntryHC price.
        if (Pool.Model.Owner.Stars >= game.EntryStars) {
            PriceText.text = game.EntryStars.ToString();
            PriceText.gameObject.SetActive(true);
            StarsImage.gameObject.SetActive(true);
        } else {
            PriceHCText.text = game.EntryHC.ToString();
            PriceHCText.gameObject.SetActive(true);
            CashImage.gameObject.SetActive(true);
        }
    }
}
