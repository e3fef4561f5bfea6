/*
 * Shows the wheel of fortune minigame. In builds the top bar, the left minigame bar and the wheel
 * canvas and listens for payments and quick-package offers; Out removes the listeners and plays
 * the closing sounds; Destroy tears down the mediators. ChangeViewState rebuilds the
 * state-specific UI for each wheel state. ShowCurrencyWon animates a prize into the bar that
 * matches its currency.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortune;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.View.Canvases.FortuneWheel;
using Assets.Scripts.Pool.View.GUIs.LeftBarMinigames;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Content;
using Random = UnityEngine.Random;
using UnityEngine;

namespace Assets.Scripts.Pool.View.Screen
{
    using WheelOfFortuneMediator = Assets.Scripts.Pool.View.Canvases.FortuneWheel.WheelOfFortuneMediator;
    public class WheelOfFortuneScreen : AbstractViewScreen
    {
        private TopBarMediator topBarMed;
        private WheelOfFortuneUIMediator wheelUiMediator;
        private WheelOfFortuneMediator wheelMediator;
        private LoadingScreenPopUpMediator loadingMed;
        private LeftBarMinigamesMediator leftBarMed;

        public override void In()
        {
            Pool.UI.Club.SetFogEnabled(false, 0f);

            topBarMed = Pool.UI.CreateUI<TopBarMediator>();
            // The top bar's buttons are disabled, and its attractivity and portrait are hidden,
            // while the wheel is open.
            topBarMed.SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait, true);

            leftBarMed = Pool.UI.CreateUI<LeftBarMinigamesMediator>();
            // The left bar marks the Standard minigame as the current one.
            leftBarMed.SetCurrentMinigame(Pool.Defs.Minigames.GetMinigame(MinigameTypes.Standard));

            // ChangeViewState and ShowCurrencyWon both use wheelMediator, so they rely on In
            // having run first.
            wheelMediator = Pool.UI.ShowNewCanvas<WheelOfFortuneMediator>();
            
            Pool.Observer.AddListener<MinigamePaidEvent>(HandleMinigameCashPaid);
            Pool.Observer.AddListener<OfferQuickPackageEvent>(HandleOfferQuickPackage);

            InvokeTransitionInFinished();
            Pool.Sfx.StopSound(SfxType.Music.BackgroundMusic1, 0.5f);
            Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.MenuOpen);
            
        }

        public override void Out()
        {
            Pool.UI.Club.SetFogEnabled(true, 0f);

            Pool.Observer.RemoveListener<MinigamePaidEvent>(HandleMinigameCashPaid);
            Pool.Observer.RemoveListener<OfferQuickPackageEvent>(HandleOfferQuickPackage);
            InvokeTransitionOutFinished();

            Pool.Sfx.StopSound(SfxType.Music.BackgroundMusic1);
            Pool.Sfx.PlaySoundOnCam(SfxType.MenuAndSystem.MenuClose);
        }

        /// <summary>
        /// Destroys the mediators created in In, plus whatever state-specific popup or UI is still
        /// open.
        /// </summary>
        public override void Destroy()
        {
            wheelMediator.Destroy();
            topBarMed.Destroy();

            leftBarMed.Destroy();
            DestroyMediators();
        }

        /// <summary>
        /// Every handled state first clears the loading popup and the wheel UI. Prepared then
        /// recreates the UI and enables the left bar buttons, Rolling disables them, and
        /// BuyingInProgress shows the loading popup. The wheel can be dragged only in Prepared.
        /// </summary>
        public void ChangeViewState(WheelOfFortuneState newState)
        {
            switch (newState)
            {
                case WheelOfFortuneState.Prepared:
                    DestroyMediators();
                    wheelUiMediator = Pool.UI.CreateUI<WheelOfFortuneUIMediator>();
                    leftBarMed.SetButtonsEnabled(true);
                    break;
                case WheelOfFortuneState.Rolling:
                    DestroyMediators();
                    leftBarMed.SetButtonsEnabled(false);
                    break;
                case WheelOfFortuneState.BuyingInProgress:
                    DestroyMediators();
                    loadingMed = Pool.UI.CreatePopUp<LoadingScreenPopUpMediator>();
                    break;
            }

            wheelMediator.DraggingAllowed = newState == WheelOfFortuneState.Prepared;
        }

        /// <summary>
        /// Clears each reference after destroying it, so repeated calls from ChangeViewState do
        /// nothing.
        /// </summary>
        private void DestroyMediators()
        {
            if (loadingMed != null)
            {
                loadingMed.Destroy();
                loadingMed = null;
            }

            if (wheelUiMediator != null)
            {
                wheelUiMediator.Destroy();
                wheelUiMediator = null;
            }
        }

        /// <summary>
        /// Stars animate through the left bar, with the amount cast to int; every other currency
        /// animates through the top bar.
        /// </summary>
        public void ShowCurrencyWon(Money prize)
        {
            if (prize.Currency == CurrencyType.Star)
            {
                // The callback shows the amount still left to transfer. For example, a prize of
                // 100 with val 30 shows 70.
                leftBarMed.TransferStars((int) prize.Amount, 1.4f, Vector3.zero, val => wheelMediator.finalItem.SetValue((int) (prize.Amount - val)), wheelMediator.OnFinishedAnimParticles);
            }
            else
            {
                topBarMed.TransferCurrency(prize.Currency, prize.Amount, 1.4f, Vector3.zero, val => wheelMediator.finalItem.SetValue((int)(prize.Amount - val)), wheelMediator.OnFinishedAnimParticles);
            }
        }

        /// <summary>
        /// Payments are passed as negative amounts, animated toward the wheel UI's PaymentTarget,
        /// so wheelUiMediator must exist when this event arrives.
        /// </summary>
        private void HandleMinigameCashPaid(MinigamePaidEvent e)
        {
            if (e.Type == MinigamePaidEvent.PaymentType.Cash)
            {
                topBarMed.TransferCurrency(CurrencyType.Cash, -e.Amount, 1.5f, wheelUiMediator.PaymentTarget);
            }
            else
            {
                leftBarMed.TransferStars(-e.Amount, 1.5f, wheelUiMediator.PaymentTarget);
            }
        }

        private void HandleOfferQuickPackage(OfferQuickPackageEvent e)
        {
            // Opens the not-enough-money popup with the amount the offer says is missing.
            var notEnougthDialog = Pool.UI.CreatePopUp<NotEnougthMoneyComplexPopUpMediator>();
            notEnougthDialog.Init(e.MissingMoney);
        }
    }
}
