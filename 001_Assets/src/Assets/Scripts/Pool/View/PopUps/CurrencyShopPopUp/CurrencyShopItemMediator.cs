/*
 * Fills one purchasable currency package tile in the shop and turns its buy button into an event.
 * Init stores the store product and currency. OnInit then reads the product's profile to show its
 * name, image, price and amount, with the amount scaled by the player's rank bonus. When the
 * product's own bonus window is open, it swaps the plain amount for a sale layout with a live
 * countdown. Badges and the save label are set only while the currency's package catalog reports
 * no bonus. Pressing buy fires CurrencyPackageButtonPressedEvent, and the button is disabled while
 * a transaction is in the Started state.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Utils.Time;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Providers.Store;
using Drarorel.SDK.Localization;
using Drarorel.SDK.Providers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp
{
    using Pool = Assets.Scripts.Pool;
    public class CurrencyShopItemMediator : BaseMediator
    {
        private Button buyButton;
        private Text buttonDialPrice;
        private GameObject coins;
        private GameObject cash;
        private Image dialImage;
        private Text itemNameText;
        private GameObject bestDeal;
        private GameObject mostPopular;
        private GameObject defaultGroup;
        private GameObject saleGroup;
        private StoreProduct product;
        private CurrencyType currency;
        /// <summary>
        /// Created only in the sale layout, and only when the sale sign has a TextTimer child;
        /// otherwise it stays null, which DoDestroy checks.
        /// </summary>
        private Assets.Scripts.Pool.Utils.CountDownTimer countDownTimer;

        /// <summary>
        /// Relies on Init having set product and currency first; a null product throws at the first
        /// profile read below.
        /// </summary>
        protected override void OnInit()
        {
            buyButton = GetComponentFromChildWithName<Button>("ButtonBuy");
            coins = GetChildGameObject("Coins");
            cash = GetChildGameObject("Cash");
            bool isCoins = currency == CurrencyType.Coins;
            var activeGroup = isCoins ? coins : cash;
            coins.SetActive(isCoins);
            cash.SetActive(!isCoins);

            // This is a catalog-wide flag for the currency, separate from the product's own bonus
            // window read below; it only decides whether badges and the save label are set.
            var noBonusActive = isCoins ? !Pool.Pool.Defs.CoinsPackages.GetBonusAvailable(1) : !Pool.Pool.Defs.CashPackages.GetBonusAvailable(1);

            itemNameText = GetTextField("TextName");
            itemNameText.text = product.PayableProduct.Profile.GetString("name");
            dialImage = GetComponentFromChildWithName<Image>("ImageItem");
            var imagePackageName = product.PayableProduct.Profile.GetString("image");
            dialImage.sprite = Pool.Pool.Assets.GetSprite(imagePackageName);

            var playerRank = Pool.Pool.Defs.XpValues.GetRankById(Pool.Pool.Model.Owner.Rank);
            var rankIncrease = isCoins ? playerRank.IncreaseSC : playerRank.IncreaseHC;

            var amount = product.PayableProduct.Purchase.Amount;

            // The rank bonus is a percentage rounded up: an amount of 999 with an increase of 5
            // gives 999 * 0.05 = 49.95, ceiling 50, so 1049 is shown.
            amount += (int) Math.Ceiling(amount * (rankIncrease / 100f));

            // Profile times are divided by 1000 with integer division to get seconds; a missing
            // key gives 0.
            var bonusAvailableFrom = product.PayableProduct.Profile.GetInt64("bonusStartTime", 0L)/1000;
            var bonusAvailableTo = product.PayableProduct.Profile.GetInt64("bonusEndTime", 0L)/1000;
            var bonusAvailable = new ExpirationValue(bonusAvailableFrom, bonusAvailableTo);

            var saleActive = bonusAvailable.IsAvailable();

            defaultGroup = GetChildGameObject(activeGroup, "AmountDefault");
            saleGroup = GetChildGameObject(activeGroup, "AmountSale");
            // Exactly one of the two amount groups is visible, chosen by whether the bonus window
            // is open now.
            saleGroup.SetActive(saleActive);
            defaultGroup.SetActive(!saleActive);
            if (saleActive)
            {
                var bonusValue = product.PayableProduct.Profile.GetInt64("bonusValue", 0);
                // The bonus gets the same rounded-up rank increase: 200 at 5% adds 10, so 210 is
                // added to the scaled amount. The original amount is shown beside the total.
                bonusValue += (int)Math.Ceiling(bonusValue * (rankIncrease / 100f));
                var amountWithBonus = amount + bonusValue;
                var amountField = GetComponentFromChildWithName<Text>("OriginalAmount", saleGroup);
                amountField.text = amount.ToString("n", FormatingUtils.GroupFormatInfo());
                var newAmountField = GetComponentFromChildWithName<Text>("NewAmount", saleGroup);
                newAmountField.text = amountWithBonus.ToString("n", FormatingUtils.GroupFormatInfo());

                var saleGlow = GetChildGameObject("SaleGlow");
                var saleSign = GetChildGameObject("SaleSign");
                saleGlow.SetActive(true);
                saleSign.SetActive(true);
                var saleGroupTimer = GetChildGameObject(saleSign, "TextTimer");
                if (saleGroupTimer)
                {
                    // Counts down to the bonus end time in seconds and writes into the sign's
                    // timer text.
                    countDownTimer = new Assets.Scripts.Pool.Utils.CountDownTimer(
                            bonusAvailableTo,
                            saleGroupTimer.GetComponent<Text>(),
                            3, TimeMode.Numeral,
                            TimeUnit.Hours, TimeUnit.Seconds
                        );
                    countDownTimer.Start();
                }
            }
            else
            {
                var amountField = GetComponentFromChildWithName<Text>("TextAmount", defaultGroup);
                amountField.text = amount.ToString("n", FormatingUtils.GroupFormatInfo());
            }
            buttonDialPrice = GetTextField("DialPriceText");
            buttonDialPrice.text = product.FormattedPrice;

            if (noBonusActive)
            {
                bestDeal = GetChildGameObject("BestDeal");
                bestDeal.SetActive(product.PayableProduct.Profile.GetBoolean("bestDeal"));
                mostPopular = GetChildGameObject("MostPopular");
                mostPopular.SetActive(product.PayableProduct.Profile.GetBoolean("mostPopular"));

                // A missing or zero save value hides the label. Otherwise the value fills the
                // "value" token of the localized SaveAmount text. The label lives under the
                // default amount group.
                var save = product.PayableProduct.Profile.GetInt32("save");
                var showSave = save > 0;
                var saveLabel = GetChildGameObject(defaultGroup, "Save");
                saveLabel.SetActive(showSave);

                if (showSave)
                {
                    var saveText = saveLabel.GetComponent<Text>();
                    saveText.text = ProviderContainer.Get<TextProvider>().GetText("PopUps/ShopPopUp/ShopPopUp/SaveAmount", true, new Dictionary<string, string>{{"value", save.ToString()}});
                }
            }

            // The base initialisation runs only after all fields are filled; the transaction
            // listener and button handler are attached last.
            base.OnInit();

            Pool.Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
            AttachButtonListener("ButtonBuy", HandlePurchase);
        }

        protected override void DoDestroy()
        {
            base.DoDestroy();
            Pool.Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
            if (countDownTimer != null)
            {
                countDownTimer.Destroy();
            }
        }

        public void Init(StoreProduct p, CurrencyType currency)
        {
            product = p;
            this.currency = currency;
        }

        private void HandlePurchase()
        {
            Pool.Pool.Observer.FireEvent(new CurrencyPackageButtonPressedEvent(product, currency));
        }

        /// <summary>
        /// Every state other than Started enables the button again.
        /// </summary>
        private void HandleTransactionStateChange(TransactionStateChangeEvent e)
        {
            buyButton.interactable = e.state != TransactionStateChangeEvent.State.Started;
        }
    }
}
