/*
 * Club screen that decides which UI mediators, popups, listeners and camera state are live for
 * each ClubMenuState. In starts music, sets the frame rate and sleep timeout, builds the trigger
 * manager and caches the main camera. Each SetViewState call hides or destroys the current
 * mediators through CleanMediators and drops both event listeners. It then shows only what the new
 * state needs and re-adds only that state's listeners. Mediators are cached by type and shared by
 * ShowMediator and ShowPopUp, so one instance of each type is reused. Destroy reads camera and
 * triggerManager, so In must have run before it.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.View.PopUps.CurrencyShopPopUp;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Pool.View.PopUps.AvatarShopPopUp;
using Assets.Scripts.Pool.View.PopUps.BenefitsPopUp;
using Assets.Scripts.Pool.View.PopUps.CollectionsPopUp;
using Assets.Scripts.Pool.View.PopUps.DailyChallangePopUp;
using Assets.Scripts.Pool.View.PopUps.LevelUpPopUp;
using Assets.Scripts.Pool.View.PopUps.NewOfferPopUp;
using Assets.Scripts.Pool.View.PopUps.ProfilePopUp;
using Assets.Scripts.Pool.View.Screen;
using Drarorel.Multiplayer;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClubScreen : ControllableCameraViewScreen<ClubCameraController>
{
    /// <summary>
    /// Last state applied by SetViewState. Because it starts at LoginInProgress, a first call with
    /// LoginInProgress returns early and shows nothing.
    /// </summary>
    private ClubMenuState currentState = ClubMenuState.LoginInProgress;

    private TriggerManager triggerManager;
    /// <summary>
    /// Main camera cached in In. The full-screen shop, loading and new-cue states switch it off,
    /// and SetViewState and Destroy switch it back on.
    /// </summary>
    private new Camera camera;

    /// <summary>
    /// Holds one instance per mediator type and is filled by both ShowMediator and ShowPopUp.
    /// CleanMediators removes only the four one-shot popup types, and DestroyMediators empties it.
    /// </summary>
    private readonly Dictionary<Type, BaseMediator> createdMediators;

    public ClubScreen() : base()
    {
        createdMediators = new Dictionary<Type, BaseMediator>();
    }

    /// <summary>
    /// base.Destroy runs first and removes the camera controller. Then every cached mediator is
    /// destroyed and the camera is re-enabled in case a shop state left it off. Both listeners are
    /// removed whichever state was active.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        DestroyMediators();

        camera.enabled = true;
        Pool.Observer.RemoveListener<BenefitsButtonPressedEvent>(HandleBenefitsShowed);
        Pool.Observer.RemoveListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);

        UnityEngine.Object.Destroy(triggerManager.gameObject);
    }

    public override void In()
    {
        // base.In must come first because it adds the camera controller that SetViewState later
        // uses through cameraController.SetPosition.
        base.In();

        Pool.Observer.FireEvent(new CameraCloseUpEvent(false));

        //bkg sound
        Pool.Sfx.PlaySoundOnCam(SfxType.Music.BackgroundMusic1, 1f, true, 2f, 0f);

        // Unity reads sleepTimeout in seconds, so the device may dim after 120 idle seconds,
        // unlike the NeverSleep set by the loading screen.
        Screen.sleepTimeout = 120;

        //30 fps please
        Application.targetFrameRate = 30;

        //create triggers
        triggerManager = TriggerHelper.CreateManager(new[] { typeof(TableTrigger), typeof(SafeTrigger), typeof(PlayerTrigger) });

        // Cached after base.In attached the controller to this same main camera; SetViewState
        // toggles this reference.
        camera = Camera.main;

        Pool.UI.Club.SetFogEnabled(true);
        Pool.UI.Club.HideOpponent();
        Pool.UI.Rails.SetEnable(false);

        //throw transition finished events
        InvokeTransitionInFinished();
    }

    public override void Out()
    {
        base.Out();
        // The out-transition is reported finished straight after base.Out disables the camera
        // controller; cached mediators stay as they are until Destroy.
        InvokeTransitionOutFinished();
    }

    /// <summary>
    /// Switches the visible UI to newState: clear everything, then rebuild. A state with no case
    /// below leaves every cached mediator disabled and the camera on.
    /// </summary>
    public void SetViewState(ClubMenuState newState)
    {
        // Re-entering the current state does nothing, so popups are neither reset nor re-shown.
        if (newState == currentState)
        {
            return;
        }

        // Must be computed before currentState is overwritten. When both states map to the same
        // ClubFsm group, for example two tabs of one shop, only CurrentTab changes and the popup
        // keeps its other state. Reset runs only when the group differs.
        bool changeMode = ClubFsm.GetStateGroup(newState) != ClubFsm.GetStateGroup(currentState);
        currentState = newState;

        // Hides every cached mediator and destroys the one-shot popups, so each case starts from a
        // blank screen and enables only what it needs.
        CleanMediators();
        // Both handlers are dropped on every change and re-added per case, so the previous state's
        // handlers never carry over.
        Pool.Observer.RemoveListener<BenefitsButtonPressedEvent>(HandleBenefitsShowed);
        Pool.Observer.RemoveListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
        // Reset to on; only the cases that call camera.enabled = false switch it off again.
        camera.enabled = true;

        //In new
        switch (newState)
        {
            // Default view. It is the one case that moves the camera by calling
            // cameraController.SetPosition directly rather than by firing
            // CameraChangePositionEvent.
            case ClubMenuState.None:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.Default);
                ShowMediator<GameMenuMediator>();
                ShowMediator<LeftBarMediator>();
                cameraController.SetPosition("Default", false);
                break;
            }
            // The shop states share one shape: the camera is turned off behind the full-screen
            // popup, the top bar is reduced, the popup's tab is set, Reset runs only when
            // changeMode is true, and the buy handler is added. ShowPopUp returns the cached
            // instance, so the second call in the Reset branch reaches the same popup.
            case ClubMenuState.CoinsShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CurrencyShopPopUpMediator>().CurrentTab = CurrencyShopPopUpMediator.ShopTab.Coins;
                if (changeMode)
                {
                    ShowPopUp<CurrencyShopPopUpMediator>().Reset();
                }
                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.CashShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CurrencyShopPopUpMediator>().CurrentTab = CurrencyShopPopUpMediator.ShopTab.Cash;
                if (changeMode)
                {
                    ShowPopUp<CurrencyShopPopUpMediator>().Reset();
                }
                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.BundleShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CurrencyShopPopUpMediator>().CurrentTab = CurrencyShopPopUpMediator.ShopTab.Bundle;
                if (changeMode)
                {
                    ShowPopUp<CurrencyShopPopUpMediator>().Reset();
                }
                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.TrialPayShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CurrencyShopPopUpMediator>().CurrentTab = CurrencyShopPopUpMediator.ShopTab.TrialPay;
                if (changeMode)
                {
                    ShowPopUp<CurrencyShopPopUpMediator>().Reset();
                }
                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.StandardCuesShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CuesPopUpMediator>().CurrentTab = CuesPopUpMediator.CuesTab.Standard;
                if (changeMode)
                {
                    ShowPopUp<CuesPopUpMediator>().Reset();
                }

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.PremiumCuesShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CuesPopUpMediator>().CurrentTab = CuesPopUpMediator.CuesTab.Premium;
                if (changeMode)
                {
                    ShowPopUp<CuesPopUpMediator>().Reset();
                }
                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            // Owned cues set the tab only. Unlike the cue shop tabs, this state never resets the
            // popup and adds no buy listener.
            case ClubMenuState.CuesOwned:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CuesPopUpMediator>().CurrentTab = CuesPopUpMediator.CuesTab.MyCues;
                break;
            }
            // Owned collections reset on a group change like the shops do, but add no buy
            // listener.
            case ClubMenuState.CollectionsOwned:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CollectionsPopUpMediator>().CurrentTab = CollectionsPopUpMediator.CollectionsTab.MyCollections;
                if (changeMode)
                {
                    ShowPopUp<CollectionsPopUpMediator>().Reset();
                }
                break;
            }
            case ClubMenuState.StandardCollectionShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CollectionsPopUpMediator>().CurrentTab = CollectionsPopUpMediator.CollectionsTab.Standard;
                if (changeMode)
                {
                    ShowPopUp<CollectionsPopUpMediator>().Reset();
                }

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.PremiumCollectionShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<CollectionsPopUpMediator>().CurrentTab = CollectionsPopUpMediator.CollectionsTab.Premium;
                if (changeMode)
                {
                    ShowPopUp<CollectionsPopUpMediator>().Reset();
                }
                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.MaleAvatarShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<AvatarShopPopUpMediator>().CurrentTab = AvatarShopPopUpMediator.AvatarShopTab.Male;
                if (changeMode)
                {
                    ShowPopUp<AvatarShopPopUpMediator>().Reset();
                }

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.FemaleAvatarShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<AvatarShopPopUpMediator>().CurrentTab = AvatarShopPopUpMediator.AvatarShopTab.Female;
                if (changeMode)
                {
                    ShowPopUp<AvatarShopPopUpMediator>().Reset();
                }

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.PremiumAvatarShop:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<AvatarShopPopUpMediator>().CurrentTab = AvatarShopPopUpMediator.AvatarShopTab.Premium;
                if (changeMode)
                {
                    ShowPopUp<AvatarShopPopUpMediator>().Reset();
                }

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            // The camera stays on here and moves via CameraChangePositionEvent. The benefits
            // listener lets the profile open BenefitsPopUpMediator.
            case ClubMenuState.UserProfile:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                Pool.Observer.FireEvent(new CameraChangePositionEvent("Profile"));
                ShowPopUp<ProfilePopUpMediator>();

                Pool.Observer.AddListener<BenefitsButtonPressedEvent>(HandleBenefitsShowed);
                break;
            }
            // The camera stays on, and the unlock popups still allow purchases through the buy
            // handler.
            case ClubMenuState.UnlockedCues:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<UnlockCuesPopUpMediator>();

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            case ClubMenuState.UnlockedCollectibles:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<Assets.Scripts.Pool.View.PopUps.UnlockItemsPopUp.UnlockItemsPopUpMediator>();

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                break;
            }
            // No top bar is shown: CleanMediators left it disabled, so only the settings popup is
            // visible.
            case ClubMenuState.Settings:
                {
                    ShowPopUp<SettingsPopUpMediator>();
                    break;
                }
            // The only state that listens for both buy and benefits events.
            case ClubMenuState.StageSelectionPvP:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                Pool.Observer.FireEvent(new CameraChangePositionEvent("StageSelection"));
                ShowMediator<StageSelectionMediator>();

                Pool.Observer.AddListener<ProductBuyButtonPressedEvent>(HandleProductBuyPressed);
                Pool.Observer.AddListener<BenefitsButtonPressedEvent>(HandleBenefitsShowed);
                break;
            }
            // The top bar buttons are disabled while the loading and cue popups show.
            // CueReceivedPopUpMediator is destroyed, not hidden, on the next state change.
            case ClubMenuState.NewCueCase:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);

                ShowPopUp<LoadingScreenPopUpMediator>();
                ShowPopUp<CueReceivedPopUpMediator>();
                break;
            }
            // The initial state shows only the loading popup, with no top bar and the camera off.
            case ClubMenuState.LoginInProgress:
            {
                camera.enabled = false;
                ShowPopUp<LoadingScreenPopUpMediator>();
                break;
            }
            // Like LoginInProgress, but it keeps a top bar whose buttons are disabled.
            case ClubMenuState.BuyingInProgress:
            {
                camera.enabled = false;
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<LoadingScreenPopUpMediator>();
                break;
            }
            // LevelUpPopUpMediator is one of the types CleanMediators destroys, so each entry into
            // this state builds a fresh one.
            case ClubMenuState.PlayerProgress:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait);
                ShowPopUp<LevelUpPopUpMediator>();

                Pool.Observer.AddListener<BenefitsButtonPressedEvent>(HandleBenefitsShowed);
                break;
            }
            // No top bar, and the camera is left on behind the detail popup.
            case ClubMenuState.ItemDetail:
            {
                ShowPopUp<Assets.Scripts.Pool.View.PopUps.ItemDetailPopUp.ItemDetailPopUpMediator>();
                break;
            }
            // This state and the next four prompt states share one top-bar look with buttons
            // disabled. The Offer and Challenge popups are destroyed when the state is left;
            // RateApp, LikeDislike and Feedback are only hidden and reused.
            case ClubMenuState.RateMyApp:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenPortrait | TopBarMediator.Appearance.HiddenAttractivity);
                ShowPopUp<RateAppPopUpMediator>();
                break;
            }
            case ClubMenuState.LikeDislike:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenPortrait | TopBarMediator.Appearance.HiddenAttractivity);
                ShowPopUp<LikeDislikePopUpMediator>();
                break;
            }
            case ClubMenuState.Feedback:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenPortrait | TopBarMediator.Appearance.HiddenAttractivity);
                ShowPopUp<FeedbackQuestionPopUpMediator>();
                break;
            }
            case ClubMenuState.Offer:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenPortrait | TopBarMediator.Appearance.HiddenAttractivity);
                ShowPopUp<OfferPopUpMediator>();
                break;
            }
            case ClubMenuState.Challenge:
            {
                ShowMediator<TopBarMediator>().SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenPortrait | TopBarMediator.Appearance.HiddenAttractivity);
                ShowPopUp<DailyChallengePopUpMediator>();
                break;
            }
        }
    }

    /// <summary>
    /// Returns the cached TMediator, or creates one through Pool.UI.CreateUI and caches it, then
    /// enables it. A null cache entry is treated as missing. Calling it twice in one state returns
    /// the same object.
    /// </summary>
    private TMediator ShowMediator<TMediator>()
        where TMediator: BaseMediator
    {
        var type = typeof(TMediator);
        createdMediators.TryGetValue(type, out BaseMediator mediator);

        TMediator concrete = mediator as TMediator;
        if(concrete == null)
        {
            //create mediator
            concrete = Pool.UI.CreateUI<TMediator>();
            createdMediators[type] = concrete;
        }

        concrete.SetEnable(true);
        return concrete;
    }

    /// <summary>
    /// Works like ShowMediator but creates through Pool.UI.CreatePopUp. The cache is shared, so
    /// whichever of the two first creates a type decides how that instance was built.
    /// </summary>
    private TMediator ShowPopUp<TMediator>()
        where TMediator : BaseMediator
    {
        var type = typeof(TMediator);
        createdMediators.TryGetValue(type, out BaseMediator mediator);

        TMediator concrete = mediator as TMediator;
        if (concrete == null)
        {
            //create mediator
            concrete = Pool.UI.CreatePopUp<TMediator>();
            createdMediators[type] = concrete;
        }

        concrete.SetEnable(true);
        return concrete;
    }

    /// <summary>
    /// Destroys every cached mediator without waiting for transitions, then empties the cache so
    /// any later show builds fresh instances.
    /// </summary>
    private void DestroyMediators()
    {
        foreach (var mediator in createdMediators)
        {
            mediator.Value.Destroy(); //transition completed is not needed
        }
        createdMediators.Clear();
    }

    /// <summary>
    /// Runs on every state change. The four listed popup types are destroyed and removed from the
    /// cache, so each later show creates a new one; all other mediators are only disabled and kept
    /// for reuse.
    /// </summary>
    private void CleanMediators()
    {
        // Created lazily, so a change that finds none of the four types allocates no list.
        List<Type> forDelete = null;
        foreach (var mediator in createdMediators)
        {
            if(mediator.Key == typeof(DailyChallengePopUpMediator) ||
                mediator.Key == typeof(LevelUpPopUpMediator) ||
                mediator.Key == typeof(OfferPopUpMediator) ||
                mediator.Key == typeof(CueReceivedPopUpMediator))
            {
                mediator.Value.Destroy();
                if(forDelete == null)
                {
                    forDelete = new List<Type>();
                }
                forDelete.Add(mediator.Key);
            }
            else
            {
                mediator.Value.SetEnable(false); //transition completed is not needed
            }
        }

        // Keys are removed only after the loop, because changing a Dictionary while enumerating it
        // throws InvalidOperationException.
        if (forDelete != null)
        {
            foreach (Type type in forDelete)
            {
                createdMediators.Remove(type);
            }
        }
    }

    /// <summary>
    /// Animates a currency change on the top bar. With no bar, or an inactive one,
    /// onAnimationComplete runs at once and onChange is never called, so callers still get
    /// completion when nothing animates.
    /// </summary>
    public void TransferCurrency(CurrencyType resource, long delta, float seconds, Vector3 source, Action onAnimationComplete = null, Action<float> onChange = null)
    {
        // The cached bar is read directly, since ShowMediator would enable it before this test.
        createdMediators.TryGetValue(typeof(TopBarMediator), out BaseMediator cachedBar);
        TopBarMediator topBar = cachedBar as TopBarMediator;
        // For example, LoginInProgress never shows the bar, so if no earlier state created it,
        // topBar is null here.
        if(topBar == null || !topBar.gameObject.activeSelf)
        {
            if(onAnimationComplete != null)
            {
                onAnimationComplete();
            }
            return;
        }
        //disable buttons
        ShowMediator<TopBarMediator>().DisableButtons(true);
        // The callbacks are passed in the order onChange, onAnimationComplete, the reverse of this
        // method's own parameter order.
        ShowMediator<TopBarMediator>().TransferCurrency(resource, delta, seconds, source, onChange, onAnimationComplete);
    }

    /// <summary>
    /// Registered only in UserProfile, StageSelectionPvP and PlayerProgress. The benefits popup
    /// joins the cache and is hidden by the next CleanMediators.
    /// </summary>
    private void HandleBenefitsShowed(BenefitsButtonPressedEvent e)
    {
        ShowPopUp<BenefitsPopUpMediator>().SetEnable(true);
    }

    /// <summary>
    /// Registered in the shop, unlock and StageSelectionPvP states. A new confirmation popup is
    /// created for every press and is not cached, so CleanMediators and DestroyMediators never
    /// touch it.
    /// </summary>
    private void HandleProductBuyPressed(ProductBuyButtonPressedEvent e)
    {
        var popup = Pool.UI.CreatePopUp<Assets.Scripts.Pool.View.PopUps.PurchaseConfirmationPopUpMediator>();
        popup.Init(e.ProductName, e.Product, e.BuyButtonPosition);
    }
}
