/*
 * Holds the UI references of one bundle offer card, which BundleShopItemMediator fills with the
 * product's localized texts, picture and button label.
 */
using Assets.Scripts.Common.View.Mediators;
using Drarorel.ClientSDK.Localization;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp
{
    public class BundleShopItemView : Assets.Scripts.Common.View.Mediators.View
    {
        public LocalizableText Header;        
        public LocalizableText TextName;
        public LocalizableText Message1;
        public LocalizableText Message2;
        public Image OfferPicture;
        public Button ActionButton;
        public LocalizableText ButtonText;
    }
}
