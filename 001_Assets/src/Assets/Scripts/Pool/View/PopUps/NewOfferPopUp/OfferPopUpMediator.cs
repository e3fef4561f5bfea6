/*
 * Shows a server-driven offer screen and refreshes it on each new offer event. For each offer it
 * updates the texts, the optional countdown, the picture and the action button's payload, then
 * adjusts the content by the offer's button action type. A transaction state change disables both
 * buttons. Destroying the popup removes both listeners and stops any running countdown. The action
 * button is wired only once and reads the latest offer when pressed.
 */
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Utils;
using Facebook.Unity;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Events;
using Drarorel.Multiplayer.OfferScreens;
using Drarorel.Multiplayer.Providers.Store;
using System;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.NewOfferPopUp
{
    internal class OfferPopUpMediator : MediatorWithView<OfferPopUpView>
    {
        private CountDownTimer countDownTimer;

        private NewOfferEvent currentOffer;

        protected override void OnInit()
        {
            base.OnInit();
            Pool.Observer.AddListener<NewOfferEvent>(new Action<NewOfferEvent>(this.HandleNewOffer));
            Pool.Observer.AddListener<TransactionStateChangeEvent>(new Action<TransactionStateChangeEvent>(this.HandleTransactionStateChange));
            base.AttachButtonListener(this.View.CancelButton.gameObject, delegate
            {
                Pool.Observer.FireEvent<BackButtonPressedEvent>(new BackButtonPressedEvent());
            });
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            // Removing a newly created delegate works because delegates for the same method and
            // instance compare equal.
            Pool.Observer.RemoveListener<NewOfferEvent>(new Action<NewOfferEvent>(this.HandleNewOffer));
            Pool.Observer.RemoveListener<TransactionStateChangeEvent>(new Action<TransactionStateChangeEvent>(this.HandleTransactionStateChange));
            if (this.countDownTimer != null)
            {
                this.countDownTimer.Destroy();
            }
        }

        private void HandleNewOffer(NewOfferEvent e)
        {
            this.View.Header.text = e.Data.Title;
            this.View.Message1.text = e.Data.Message;
            this.View.Message2.text = e.Data.KarelMessage;
            this.View.ActionText.text = e.Data.ButtonTitle;
            // The previous offer's countdown is stopped before the new message is checked, so at
            // most one timer writes into Message1.
            if (this.countDownTimer != null)
            {
                this.countDownTimer.Destroy();
                this.countDownTimer = null;
            }
            // The countdown starts only when the message contains the {timer} placeholder, and it
            // counts down to the offer's end time inside Message1.
            if (this.View.Message1.text.Contains("{timer}"))
            {
                this.countDownTimer = new CountDownTimer(Utilities.TotalSeconds(e.Data.EndTime), this.View.Message1, 3, Assets.Scripts.Pool.Utils.Time.TimeMode.Abbreviation, Assets.Scripts.Pool.Utils.Time.TimeUnit.None, Assets.Scripts.Pool.Utils.Time.TimeUnit.Seconds);
                this.countDownTimer.Start();
            }
            // The picture loads asynchronously; the sprite is set whenever the callback fires.
            Pool.Assets.GetSpriteFromUrl(e.Data.Picture, delegate (Sprite sprite)
            {
                this.View.OfferPicture.sprite = sprite;
            });
            // The action button listener is attached once and always uses the latest offer.
            bool attachListener = this.currentOffer == null;
            this.currentOffer = e;
            if (attachListener)
            {
                base.AttachButtonListener(this.View.ActionButton.gameObject, delegate
                {
                    Pool.Observer.FireEvent<OfferActionButtonPressedEvent>(new OfferActionButtonPressedEvent(this.currentOffer.Data.ButtonAction, this.currentOffer.Data.ButtonActionData, this.View.ActionButton.transform.position));
                });
            }
            // Only the package-buy case changes content here; the buy and go-to handlers are
            // empty, and other action types leave the screen as filled above.
            switch (e.Data.ButtonAction)
            {
                case OfferScreenButtonActionTypes.BuyAction:
                    this.UpdateForBuyAction(e.Data);
                    return;
                case OfferScreenButtonActionTypes.BuyPackageAction:
                    this.UpdateForBuyPackageAction(e.Data);
                    return;
                case OfferScreenButtonActionTypes.GotoClub:
                case OfferScreenButtonActionTypes.GotoShop:
                    this.UpdateForGoToAction(e.Data);
                    break;
                default:
                    return;
            }
        }

        private void HandleTransactionStateChange(TransactionStateChangeEvent e)
        {
            // Any transaction state change disables both buttons, whatever the new state; nothing
            // in this class enables them again.
            this.View.ActionButton.interactable = false;
            this.View.CancelButton.interactable = false;
        }

        private void UpdateForBuyAction(OfferScreenEventData e)
        {
        }

        /// <summary>
        /// Reads the "product" id from the action data and writes that store product's formatted
        /// price into the "newprice" token of both messages. Returns without changes when the id is
        /// missing or no store product matches.
        /// </summary>
        private void UpdateForBuyPackageAction(OfferScreenEventData e)
        {
            string productId = e.ButtonActionData.GetString("product", null);
            if (productId == null)
            {
                return;
            }
            StoreProduct storeProduct = Pool.Defs.GetStoreProduct(productId);
            if (storeProduct == null)
            {
                return;
            }
            this.View.Message1.SetLocalTokenValue("newprice", storeProduct.FormattedPrice);
            this.View.Message2.SetLocalTokenValue("newprice", storeProduct.FormattedPrice);
        }

        private void UpdateForGoToAction(OfferScreenEventData e)
        {
        }
    }
}
