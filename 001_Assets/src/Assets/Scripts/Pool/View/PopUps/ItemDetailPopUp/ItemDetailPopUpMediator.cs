/*
 * Fills an item detail pop-up each time a CollectibleItemShownEvent arrives. It shows the name,
 * the buy price in soft terms and the attractivity, then asks the camera to move to the item. The
 * listener is added in OnInit and removed in DoDestroy, so events only reach a live pop-up.
 */
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Games;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.ItemDetailPopUp
{
    class ItemDetailPopUpMediator : BaseMediator
    {
        private LocalizableText itemName;
        private LocalizableText clubValueDeltaText;
        private LocalizableText visitorsDeltaText;
        

        protected override void OnInit()
        {
            base.OnInit();

            Pool.Observer.AddListener<CollectibleItemShownEvent>(HandleData);

            itemName = GetComponentFromChildWithName<LocalizableText>("TextName");
            
            clubValueDeltaText = GetComponentFromChildWithName<LocalizableText>("TextClubValue");
            visitorsDeltaText = GetComponentFromChildWithName<LocalizableText>("TextFreeCoins");

            AttachButtonListener("BackButton", () => Pool.Observer.FireEvent(new BackButtonPressedEvent()));
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();

            Pool.Observer.RemoveListener<CollectibleItemShownEvent>(HandleData);            
        }

        private void HandleData(CollectibleItemShownEvent e)
        {
            itemName.text = e.Item.Name;            

            var itemPrice = e.Item.GetPrice("buy");
            var price = itemPrice.Value.Amount;
            // Hard-currency prices are converted with the exchange rate. For example, a rate of
            // 100 turns a hard price of 5 into 500.
            if (itemPrice.Value.Currency == Drarorel.Multiplayer.CurrencyType.Hard)
            {
                price *= Pool.Defs.Settings.CashExchangeRate;
            }
            
            // The converted price fills the token named "0".
            clubValueDeltaText.SetLocalTokenValue("0", price.ToString());
            visitorsDeltaText.SetLocalTokenValue("visitors", e.Item.Attractivity.ToString());


            // The item's key tells the camera where to move.
            Pool.Observer.FireEvent(new CameraChangePositionEvent(e.Item.Key));
        }
    }
}
