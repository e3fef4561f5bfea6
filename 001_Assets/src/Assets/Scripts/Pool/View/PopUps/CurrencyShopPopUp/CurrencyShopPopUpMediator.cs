/*
 * Hosts the currency shop's tabs and keeps them in step with what the player can buy and with
 * timed sales. OnInit hides the Bundle tab when no bundle is buyable and the TrialPay tab when the
 * offer wall is not ready. It also wires the back button and reports each tab switch as a club
 * menu state. While a coins or cash bonus runs, Update watches server time and rebuilds the
 * current tab once the bonus ends, so its tiles drop their sale layout.
 */
using Assets.Scripts.Common.View;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Utils.Time;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.SDK.Providers;
using UnityEngine;

namespace Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp
{
    using Pool = Assets.Scripts.Pool;
    public class CurrencyShopPopUpMediator : TabsMediator
    {
        /// <summary>
        /// Values double as tab indices: CurrentTab casts tabIndex and RemoveTabButton indexes
        /// Buttons, so this order must match the tab buttons.
        /// </summary>
        public enum ShopTab
        {
            Coins,
            Cash,
            Bundle,
            TrialPay
        }

        private bool saleActive;
        private long saleEndTime;

        public ShopTab CurrentTab
        {
            get { return (ShopTab) tabIndex; }
            set { TabIndex = (int) value; }
        }

        /// <summary>
        /// Coins, and any value not listed, map to CoinsShop.
        /// </summary>
        public static ClubMenuState GetMenuStateByShopTab(ShopTab tab)
        {
            switch (tab)
            {
                case ShopTab.Cash:
                    return ClubMenuState.CashShop;

                case ShopTab.Bundle:
                    return ClubMenuState.BundleShop;

                case ShopTab.TrialPay:
                    return ClubMenuState.TrialPayShop;

                default:
                    return ClubMenuState.CoinsShop;
            }
        }

        protected override void OnInit()
        {
            base.OnInit();

            var buyableBundles = Pool.Pool.Defs.BundlePackages.GetBuyableBundles(Pool.Pool.Model.Owner, Pool.Pool.Model.Inv);

            if (buyableBundles.Count == 0)
            {
                RemoveTabButton(ShopTab.Bundle);
            }

            if(!CheckTrialPayReady())
            {
                RemoveTabButton(ShopTab.TrialPay);
            }

            AttachButtonListener("ButtonBack", ()=> Pool.Pool.Observer.FireEvent(new BackButtonPressedEvent()));

            OnTabSwitched += i => Pool.Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(GetMenuStateByShopTab((ShopTab)i)));

            CheckSalesActive();
        }

        public void Update()
        {
            // Polled every frame; the sale end is compared with server time converted to whole
            // seconds.
            if (saleActive && saleEndTime <= Facebook.Unity.Utilities.TotalSeconds(TimeUtil.CurrentServerTime))
            {
                saleActive = false;

                //refresh window
                CurrentTab = CurrentTab;
                ((CurrencyShopTabMediator)CreatedContent[tabIndex]).RefreshContent();

                // Rereads the sale state, so a following bonus window is tracked as well.
                CheckSalesActive();
            }
        }

        private void RemoveTabButton(ShopTab shopTab)
        {
            Buttons[(int) shopTab].gameObject.SetActive(false);
        }

        public override void SetEnable(bool val)
        {
            base.SetEnable(val);

            var buyableBundles = Pool.Pool.Defs.BundlePackages.GetBuyableBundles(Pool.Pool.Model.Owner, Pool.Pool.Model.Inv);

            if (buyableBundles.Count == 0)
            {
                // If the Bundle tab (index 2) is showing when no bundle is left to buy, the view
                // switches to Coins before the button is hidden.
                if(tabIndex==2) TabIndex = 0;
                RemoveTabButton(ShopTab.Bundle);
            }
        }


        private void CheckSalesActive()
        {
            // On the Bundle and TrialPay tabs, saleActive and the end time keep their previous
            // values, apart from the increment below.
            if (CurrentTab == ShopTab.Coins)
            {
                saleActive = Pool.Pool.Defs.CoinsPackages.GetBonusAvailable(1);
                saleEndTime = Pool.Pool.Defs.CoinsPackages.GetBonusEndTime();
            }
            else if (CurrentTab == ShopTab.Cash)
            {
                saleActive = Pool.Pool.Defs.CashPackages.GetBonusAvailable(1);
                saleEndTime = Pool.Pool.Defs.CashPackages.GetBonusEndTime();
            }

            // The refresh fires one second after the reported end: an end of 5000 triggers Update
            // once server time reaches 5001.
            saleEndTime += 1;
        }

        private bool CheckTrialPayReady()
        {
            var provider = ProviderContainer.GetAds(AdsProviderImplementationTypes.Unity);
            // Blocks on the readiness result; a missing ads provider counts as not ready.
            return provider != null && provider.IsReady("OfferWall").Result;
        }
    }
}
