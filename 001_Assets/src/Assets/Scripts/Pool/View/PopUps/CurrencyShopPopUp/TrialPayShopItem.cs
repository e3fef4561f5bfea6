/*
 * Provides the offer wall tile of the shop. A view holds its texts and action button, and a
 * mediator shows the Unity ads offer wall when the button is pressed. The button is disabled while
 * the offer wall is up and enabled again when the show completes. When no ads provider exists, the
 * OK button of the unavailable dialog enables it instead.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.View.PopUps.DialogPopUp;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.SDK.Providers;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp
{
    using Pool = Assets.Scripts.Pool;
    public class TrialPayShopItemView : global::Assets.Scripts.Common.View.Mediators.View
    {
        public LocalizableText Header;
        public LocalizableText Message1;
        public Button ActionButton;
        public LocalizableText ButtonText;
    }

    public class TrialPayShopItemMediator : MediatorWithView<TrialPayShopItemView>
    {
        protected override void OnInit()
        {
            AttachButtonListener(View.ActionButton.gameObject, HandlePurchase);
            base.OnInit();
        }

        private void HandlePurchase()
        {
            // Ignores presses while a show or the unavailable dialog is still pending.
            if (!View.ActionButton.interactable)
            {
                return;
            }

            View.ActionButton.interactable = false;

            var provider = ProviderContainer.GetAds(AdsProviderImplementationTypes.Unity);
            if (provider != null)
            {
                provider.Show("OfferWall", OnShowDone);
            }
            else
            {
                ShowTryLaterDialog();
            }
        }

        private void OnShowDone(Drarorel.Runtime.RuntimeCompletion<AdsResult, AdsProviderErrorTypes> onCompleted)
        {
            // Runtime or service errors open the unavailable dialog, and the button is enabled
            // again below in either case.
            if (onCompleted.HasRuntimeError || onCompleted.HasServiceError)
            {
                ShowTryLaterDialog();
            }

            View.ActionButton.interactable = true;
        }

        private void ShowTryLaterDialog()
        {
            var mediator = Pool.Pool.UI.CreatePopUp<SystemDialogPopUpMediator>();
            // Header and Message are localization keys, not display text.
            mediator.Header = "PopUps/DialogPopUp/TrialPayUnavailable/Header";
            mediator.Message = "PopUps/DialogPopUp/TrialPayUnavailable/Message";
            mediator.Buttons = new[]
            {
                new ButtonProperties
                {
                    Label = Pool.Pool.Loc.ButtonOk,
                    CallBack = () =>
                    {
                        mediator.CloseWithDefaultAction();
                        View.ActionButton.interactable = true;
                    }
                }
            };
        }
    }
}
