/*
 * Modal confirmation asking whether to recharge a cue, showing the price and the cue's name. Init
 * fills the text fields that OnInit looked up, so Init must run after OnInit. The shop button
 * fires a cue-recharge event carrying the cue and the position that opened the pop-up, then
 * closes. The back button just closes.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.UI;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps {
    class RechargeConfirmationPopUpMediator : BaseMediator, IModalPopUp {

        private Drarorel.Multiplayer.Products.Cue cue;
        private Vector3 triggerPosition;

        private LocalizableText messageText;
        private Image currencyImage;
        private Text amountCoinsText;

        protected override void PreInit() {
            base.PreInit();
            // Places this pop-up under the special pop-up parent's transform.
            UIParent = Pool.UI.SpecialPopUpParent.transform;
        }

        protected override void OnInit() {
            base.OnInit();

            messageText = this.GetComponentFromChildWithName<LocalizableText>("MsgText");
            amountCoinsText = this.GetComponentFromChildWithName<Text>("TextAmountOfCoins");

            AttachButtonListener("BackButton", CloseWithDefaultAction);
            AttachButtonListener("ShopButton", HandleShopButton);
        }

        /// <summary>
        /// priceValue is shown as plain digits. The cue's name fills the "product" token of the
        /// localized message.
        /// </summary>
        public void Init(Drarorel.Multiplayer.Products.Cue p, int priceValue, Vector3 triggerPosition) {
            this.cue = p;
            this.triggerPosition = triggerPosition;
            this.amountCoinsText.text = priceValue.ToString();
            this.messageText.SetLocalTokenValue("product", this.cue.Name);
        }

        private void HandleShopButton() {
            // The event is fired before Destroy, so listeners receive the cue while the pop-up
            // still exists.
            Pool.Observer.FireEvent(new CueRechargeButtonPressedEvent(this.cue, this.triggerPosition));
            Destroy();
        }

        public void CloseWithDefaultAction() {
            Destroy();
        }

        public ModalPopUpSeverity Severity { get { return ModalPopUpSeverity.Low; } }
    }
}
