/*
 * Low-severity modal that asks the player to confirm a purchase. OnInit finds the message,
 * currency groups and amount texts by child name and wires the back and shop buttons. Init uses
 * those references, so it must run after OnInit; it stores the product and trigger position and
 * shows the "buy" price in the group for its currency. Confirming fires ProductBuyConfirmedEvent,
 * then destroys the pop-up; back destroys it without an event.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Utils;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using UnityEngine;
using UnityEngine.UI;
using Drarorel.ClientSDK.Localization;

namespace Assets.Scripts.Pool.View.PopUps
{
    class PurchaseConfirmationPopUpMediator : BaseMediator,IModalPopUp
    {
        /// <summary>
        /// The severity is fixed at Low for every instance.
        /// </summary>
        public ModalPopUpSeverity Severity
        {
            get
            {
                return ModalPopUpSeverity.Low;
            }
        }

        private GameProduct product;

        /// <summary>
        /// Passed through unchanged to ProductBuyConfirmedEvent.
        /// </summary>
        private Vector3 triggerPosition;

        private LocalizableText messageText;

        private Image currencyImage;
        private Text amountCashText;
        private Text amountCoinsText;



        private GameObject cashGroup;
        private GameObject coinsGroup;

        protected override void OnInit()
        {
            base.OnInit();

            messageText = this.GetComponentFromChildWithName<Drarorel.ClientSDK.Localization.LocalizableText>("MsgText");

            cashGroup = GetChildGameObject("ProductCash");
            coinsGroup = GetChildGameObject("ProductCoins");

            amountCashText = this.GetComponentFromChildWithName<Text>("TextAmountOfCash");
            amountCoinsText = this.GetComponentFromChildWithName<Text>("TextAmountOfCoins");

            AttachButtonListener("BackButton", CloseWithDefaultAction);
            AttachButtonListener("ShopButton", HandleShopButton);
        }

        public void Init(string name, GameProduct p, Vector3 triggerPosition)
        {
            this.product = p;
            this.triggerPosition = triggerPosition;

            // Without a "buy" price nothing is displayed and only an error is logged.
            var price = p.GetPrice("buy");
            if (price != null)
            {
                // A currency other than hard or soft changes neither group, but the product name
                // is still set.
                if (price.Value.Currency == CurrencyType.HardCurrency)
                {
                    cashGroup.SetActive(true);
                    coinsGroup.SetActive(false);
                    // The "n" format with FormatingUtils.GroupFormatInfo() adds digit-group
                    // separators to the amount.
                    amountCashText.text = price.Value.Amount.ToString("n", FormatingUtils.GroupFormatInfo());
                }
                else if (price.Value.Currency == CurrencyType.SoftCurrency)
                {
                    cashGroup.SetActive(false);
                    coinsGroup.SetActive(true);
                    amountCoinsText.text = price.Value.Amount.ToString("n", FormatingUtils.GroupFormatInfo());
                }

                messageText.SetLocalTokenValue("product", name);
            }
            else
            {
                Drarorel.Diagnostics.Logger.WriteError("PurchaseConfirmationPopUpMediator Init", "Product " + p.ID + "does not have buying price.");
            }
        }


        /// <summary>
        /// Fires the event before destroying the pop-up, using the product and position stored by
        /// Init.
        /// </summary>
        private void HandleShopButton()
        {
            Pool.Observer.FireEvent(new ProductBuyConfirmedEvent(this.product, this.triggerPosition));

            Destroy();
        }

        public void CloseWithDefaultAction()
        {
            Destroy();
        }

        protected override void PreInit()
        {
            base.PreInit();

            // Parents the pop-up under the special pop-up parent rather than the default UI
            // parent.
            UIParent = Pool.UI.SpecialPopUpParent.transform;
        }

    }

}
