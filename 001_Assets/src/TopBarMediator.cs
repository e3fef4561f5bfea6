/*
 * Drives the top bar that shows the owner's coins, cash, XP level, name, country and portrait.
 * OnInit subscribes handlers to observer events, and DoDestroy removes the same listeners. The
 * handlers write through the Coins, Cash, Xp and Level properties, each of which updates both its
 * cached field and the matching widget. Animated gains go through TransferCurrency and TransferXp
 * to a TopBarResourceAnimator, which calls these properties back on every tween step. UpdateValues
 * stops those animations and reloads everything from Pool.Model.Owner. Visibility and button
 * states requested before init are stored in flags, and OnInit applies them once the widgets
 * exist.
 */
using System;
using System.Diagnostics;
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.FreeCoin;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.View.FreeCoin;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;


public class TopBarMediator : MediatorWithView<TopBarView> {
    /// <summary>
    /// Instantiated by the animator once per transfer, as the flying particle.
    /// </summary>
    [SerializeField] private GameObject ResourceParticlePrefab;
    private TopBarResourceAnimator resourceAnimator;

    private Image profilePic;
    private Text coinsText;
    private Text goldText;
    private Text nameText;
    private Text countryText;
    private Image flagImage;

    private long coins;
    private long cash;
    private long xp;
    private int level;
    private Text levelText;
    private GameObject coinsIcon;
    private GameObject goldIcon;
    private Slider sliderXpBar;
    private GameObject portrait;
    private GameObject freeCoinParticleGo;
    private Tweener PortTween;
    /// <summary>
    /// Vector3.zero serves as the marker for positions not yet measured; ShowPortrait fills both
    /// positions on its first call after init.
    /// </summary>
    private Vector3 portInitPos = Vector3.zero;
    private Vector3 portDestPos = Vector3.zero;

    private Button buttonAddCash;
    private Button buttonAddCoins;
    private Button buttonPortrait;
    private AttractivityButton attractivityButton;

    /// <summary>
    /// ShowPortrait sets doHidePortrait only before init; the other two flags are always kept
    /// current. OnInit reapplies all three, and ShowPortrait reads doDisableButtons when it
    /// re-shows the portrait.
    /// </summary>
    private bool doHidePortrait;
    private bool doDisableButtons;
    private bool doHideAttractivity;

    /// <summary>
    /// For collected free coins, the counter starts after WithdrawTextAnimDurationOffset seconds
    /// and runs for the remaining WithdrawAnimDuration minus offset seconds.
    /// </summary>
    [SerializeField] private float WithdrawAnimDuration = 2.5f;
    [SerializeField] private float WithdrawTextAnimDurationOffset = 0.5f;
    /// <summary>
    /// Seconds to wait before a completion callback is called when a transfer could not be
    /// animated, so callers still receive it.
    /// </summary>
    [SerializeField] private float FailedTransferCompleteDelay = 2.0f;
    
    /// <summary>
    /// Flags combine bitwise, and Default (0) means enabled buttons, a shown attractivity button
    /// and a shown portrait; for example DisabledButtons|HiddenPortrait is 5.
    /// </summary>
    [Flags]
    public enum Appearance {
        Default = 0,
        DisabledButtons = 1,
        HiddenAttractivity = 2,
        HiddenPortrait = 4,
    }

    /// <summary>
    /// The setter stores the raw value and shows it formatted by FormatBigNumber; the animator
    /// calls it on every tween step.
    /// </summary>
    public long Coins {
        get { return coins; }
        set {
            coins = value;
            coinsText.text = Assets.Scripts.Utils.FormatingUtils.FormatBigNumber(value);
        }
    }

    public long Cash {
        get { return cash; }
        set {
            cash = value;
            goldText.text = Assets.Scripts.Utils.FormatingUtils.FormatBigNumber(value);
        }
    }

    /// <summary>
    /// The setter derives the slider fraction, the level and the rank badge from the XP alone: the
    /// level entry's ID becomes Level, and the rank found for that level supplies the badge
    /// sprite's ID.
    /// </summary>
    public long Xp {
        get { return xp; }
        set {
            xp = value;
            sliderXpBar.value = Pool.Defs.XpValues.PercentOfLevelComplete(value);
            var levelData = Pool.Defs.XpValues.GetLevelByXp(value);
            short rank = levelData.ID;
            var rankData = Pool.Defs.XpValues.GetRankByLevel(rank);
            short badge = rankData.ID;
            Level = rank;
            View.RankImage.sprite = Pool.Assets.GetRankBadgeSprite(badge);
        }
    }

    public int Level {
        get { return level; }
        set {
            level = value;
            levelText.text = level.ToString();
        }
    }


    protected override void PreInit() {
        UIParent = Pool.UI.SpecialPopUpParent.transform;
    }

    /// <summary>
    /// Each listener added here has a matching RemoveListener in DoDestroy, so a new subscription
    /// needs a removal there too.
    /// </summary>
    protected override void OnInit() {
        base.OnInit();
        Pool.Observer.AddListener<CoinsChangedEvent>(HandleChangeCoins);
        Pool.Observer.AddListener<CashChangedEvent>(HandleChangeGold);
        Pool.Observer.AddListener<XpChangedEvent>(HandleXpChange);
        Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleOwnerLoggedIn);
        Pool.Observer.AddListener<CoinsCollectedEvent>(HandleFreeCoinsCollected);
        Pool.Observer.AddListener<TransferMoneyEvent>(HandleTransferMoney);
        Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        Pool.Observer.AddListener<PortraitPictureChangedEvent>(HandlePortraitPictureChanged);

        coinsText = GetTextField("TextAmountOfCoins");
        goldText = GetTextField("TextAmountOfCash");
        levelText = GetTextField("TextRank");
        coinsIcon = GetChildGameObject("IconCoins");
        goldIcon = GetChildGameObject("IconCash");
        nameText = GetTextField("TextName");
        nameText.text = Pool.Model.Owner.Nick;

        countryText = GetTextField("TextCountry");
        flagImage = this.GetComponentFromChildWithName<Image>("ImageFlag");
        // Country text and flag are set only when the owner has a country code; the flag sprite is
        // looked up by the lower-cased code.
        if (Pool.Model.Owner.GeoLocationAlpha3 != null) {
            countryText.text = Pool.Model.Owner.GeoLocationAlpha3;
            flagImage.sprite = Pool.Assets.GetFlagSprite(Pool.Model.Owner.GeoLocationAlpha3.ToLower());
        }
        sliderXpBar = this.GetComponentFromChildWithName<Slider>("SliderXPBar");
        buttonAddCoins = this.GetComponentFromChildWithName<Button>("ButtonAddCoins");
        buttonAddCash = this.GetComponentFromChildWithName<Button>("ButtonAddCash");
        buttonPortrait = this.GetComponentFromChildWithName<Button>("ButtonPortrait");
        portrait = GetChildGameObject("Portrait");
        profilePic = this.GetComponentFromChildWithName<Image>("PortraitPicture");
        attractivityButton = this.GetComponentFromChildWithName<AttractivityButton>("ButtonAttractivity");
        attractivityButton.Init();
        // The currency particle sits inside AttractivityGroup; HandleFreeCoinsCollected switches
        // it on and off.
        freeCoinParticleGo = GetChildGameObject(GetChildGameObject("AttractivityGroup"), "CurrencyParticle");

        // The avatar loads through a callback, and HandleProfilePicLoaded applies it when it
        // arrives.
        if (Pool.Model.Owner.Avatar != null) {
            Pool.Assets.GetSpriteFromUrl(Pool.Model.Owner.Avatar, HandleProfilePicLoaded);
        }

        // Created before UpdateValues, whose StopTransfers call skips a null animator.
        resourceAnimator = new TopBarResourceAnimator(this, ResourceParticlePrefab);
        
        UpdateValues();

        // Applies states requested before init, after the current values are loaded.
        if (doHidePortrait) {
            ShowPortrait(false);
        }

        if (doDisableButtons) {
            DisableButtons(true);
        }

        if (doHideAttractivity) {
            ShowAttractivity(false);
        }
        
        AttachButtonListener("ButtonPortrait", OnPortraitClick);
        AttachButtonListener("ButtonAddCash", OpenCashShop);
        AttachButtonListener("ButtonAddCoins", OpenCoinsShop);
    }

    protected override void DoDestroy() {
        Pool.Observer.RemoveListener<CoinsChangedEvent>(HandleChangeCoins);
        Pool.Observer.RemoveListener<CashChangedEvent>(HandleChangeGold);
        Pool.Observer.RemoveListener<XpChangedEvent>(HandleXpChange);
        Pool.Observer.RemoveListener<OwnerLoggedInEvent>(HandleOwnerLoggedIn);
        Pool.Observer.RemoveListener<CoinsCollectedEvent>(HandleFreeCoinsCollected);
        Pool.Observer.RemoveListener<TransferMoneyEvent>(HandleTransferMoney);
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        Pool.Observer.RemoveListener<PortraitPictureChangedEvent>(HandlePortraitPictureChanged);

        if (attractivityButton != null) {
            attractivityButton.DoDestroy();
        }
    }

    private void HandleOwnerLoggedIn(OwnerLoggedInEvent e) {
        if (e.profilePicUrl != null) {
            UpdatePortraitPicture(e.profilePicUrl);
        }

        nameText.text = e.userName;
        // As in OnInit, without a country code the country text and flag are left as they are.
        if (e.CountryAlpha3 != null) {
            countryText.text = e.CountryAlpha3;
            flagImage.sprite = Pool.Assets.GetFlagSprite(e.CountryAlpha3.ToLower());
        }
        UpdateValues();
    }

    /// <summary>
    /// A null sprite or a missing image leaves the current picture in place.
    /// </summary>
    private void HandleProfilePicLoaded(Sprite s) {
        if (profilePic != null && s != null) {
            profilePic.sprite = s;
        }
    }

    /// <summary>
    /// UpdateValues calls this without an event, and the value is then read from the model; the
    /// same holds for the coin and XP handlers.
    /// </summary>
    private void HandleChangeGold(CashChangedEvent e = null) {
        Cash = (e != null) ? e.newVal : Pool.Model.Owner.Cash;
    }

    private void HandleChangeCoins(CoinsChangedEvent e = null) {
        Coins = (e != null) ? e.newVal : Pool.Model.Owner.Coins;
    }

    private void HandleXpChange(XpChangedEvent e = null) {
        Xp = (e != null) ? e.newVal : Pool.Model.Owner.Experience;
    }

    /// <summary>
    /// With the defaults, the particle shows at once, counting starts after 0.5 s and lasts 2.0 s,
    /// so the whole effect ends at 2.5 s. A null source makes the animator start the particle at
    /// the coins icon, and completion hides the particle again.
    /// </summary>
    private void HandleFreeCoinsCollected(CoinsCollectedEvent e) {
        freeCoinParticleGo.SetActive(true);
        WaitFor(WithdrawTextAnimDurationOffset, () => TransferCurrency(CurrencyType.Coins, e.Amount, WithdrawAnimDuration - WithdrawTextAnimDurationOffset, null, null, () => { freeCoinParticleGo.SetActive(false); }));
    }

    private void HandleTransferMoney(TransferMoneyEvent e) {
        TransferCurrency(e.Money.Currency, e.Money.Amount, e.TransferDuration, e.Origin, e.OnChange, e.OnFinish);
    }

    /// <summary>
    /// A failed transaction drops any animated or pending display values and reloads them from the
    /// model.
    /// </summary>
    private void HandleTransactionStateChange(TransactionStateChangeEvent e) {
        if (e.state == TransactionStateChangeEvent.State.Failed) {
            UpdateValues();
        }
    }

    private void HandlePortraitPictureChanged(PortraitPictureChangedEvent e) {
        UpdatePortraitPicture(e.Url);
    }

    /// <summary>
    /// A hidden top bar, or any exception from the animator, takes the catch path: XP is set
    /// straight from the model, and onAnimationComplete still runs after
    /// FailedTransferCompleteDelay seconds.
    /// </summary>
    public void TransferXp(long delta, float seconds, Vector3 source,  Action<float> onChange = null, Action onAnimationComplete = null) {
        try {
            if (!gameObject.activeSelf) {
                throw new Exception("Trying to animate topbar values while topbar is hidden.");
            }
            resourceAnimator.AddXp(delta, seconds, source, onChange, onAnimationComplete);
        } catch (Exception) {
            Xp = Pool.Model.Owner.Experience;
            if (onAnimationComplete != null) {
                DelayedActions.WaitFor(FailedTransferCompleteDelay, onAnimationComplete);
            }
        }
    }

    /// <summary>
    /// Works like TransferXp, but the fallback reloads both coins and cash from the model whatever
    /// the currency.
    /// </summary>
    public void TransferCurrency(CurrencyType resource, long delta, float seconds, Vector3? source, Action<float> onChange = null, Action onAnimationComplete = null) {
        try {
            if (!gameObject.activeSelf) {
                throw new Exception("Trying to animate topbar values while topbar is hidden.");
            }
            
            resourceAnimator.AddCurrency(resource, delta, seconds, source, onChange, onAnimationComplete);
        } catch (Exception e) {
            Debug.Log("<color=aqua></color>" + e.StackTrace);
            Coins = Pool.Model.Owner.Coins;
            Cash = Pool.Model.Owner.Cash;
            if (onAnimationComplete != null) {
                DelayedActions.WaitFor(FailedTransferCompleteDelay, onAnimationComplete);
            }
        }
    }

    private void StopTransfers() {
        if (resourceAnimator != null) {
            resourceAnimator.StopAnimations();
        }
    }

    /// <summary>
    /// Before init this only records the request, which OnInit applies. Afterwards, force snaps the
    /// portrait into place; otherwise it is tweened there.
    /// </summary>
    public void ShowPortrait(bool show, bool force = false) {
        if (!inited) {
            doHidePortrait = !show;
            return;
        }

        // Shown and hidden positions are measured once: the hidden one lies twice the scaled rect
        // height above. For example, a rect 100 tall with scale 1 is hidden 200 units higher.
        if (portInitPos == Vector3.zero) {
            RectTransform tr = portrait.GetComponent<RectTransform>();
            float height = tr.rect.height*tr.localScale.y*2;
            portInitPos = new Vector3(portrait.transform.position.x, portrait.transform.position.y, portrait.transform.position.z);
            portDestPos = new Vector3(portrait.transform.position.x, portrait.transform.position.y + height, portrait.transform.position.z);
        }

        if (portrait == null) {
            return;
        }

        // A shown portrait stays unclickable while DisableButtons has the buttons disabled.
        if (show) {
            // A shown portrait stays unclickable while DisableButtons has the buttons disabled.
            buttonPortrait.interactable = !doDisableButtons;
            if (force) {
                portrait.GetComponent<RectTransform>().position = portInitPos;
            } else {
                PortTween = TweenerHelper.Translate2d(portrait, portInitPos.x, portInitPos.y, 400);
            }
        } else {
            // A hidden portrait is never clickable.
            buttonPortrait.interactable = false;
            if (force) {
                portrait.GetComponent<RectTransform>().position = portDestPos;
            } else {
                PortTween = TweenerHelper.Translate2d(portrait, portDestPos.x, portDestPos.y, 400);
            }
        }
    }

    /// <summary>
    /// The state is stored before it is applied, so OnInit reapplies it if this runs before init.
    /// </summary>
    public void ShowAttractivity(bool val) {
        doHideAttractivity = !val;
        if (attractivityButton != null) {
            attractivityButton.SetVisible(val);
        }
    }

    /// <summary>
    /// Null checks skip buttons not yet looked up, so a call before init only stores the flag for
    /// OnInit.
    /// </summary>
    public void DisableButtons(bool val) {
        doDisableButtons = val;

        if (buttonAddCoins != null) {
            buttonAddCoins.interactable = !val;
        }

        if (buttonAddCash != null) {
            buttonAddCash.interactable = !val;
        }

        if (buttonPortrait != null) {
            buttonPortrait.interactable = !val;
        }
    }

    /// <summary>
    /// Example: HiddenAttractivity alone (2) keeps the buttons enabled, hides the attractivity
    /// button and shows the portrait. immediateChange snaps the portrait instead of tweening it.
    /// </summary>
    public void SetAppearance(Appearance ap, bool immediateChange = false) {
        DisableButtons((ap & Appearance.DisabledButtons) != 0);
        ShowAttractivity((ap & Appearance.HiddenAttractivity) == 0);
        ShowPortrait((ap & Appearance.HiddenPortrait) == 0, immediateChange);
    }

    /// <summary>
    /// Enabling or disabling stops running transfers; the animator jumps their values to the final
    /// totals and fires their completion callbacks.
    /// </summary>
    public override void SetEnable(bool val) {
        base.SetEnable(val);
        StopTransfers();
    }

    /// <summary>
    /// Transfers are stopped first so their final writes land before the model values and cannot
    /// overwrite them. Level is then set from the model, which overrides the level the Xp setter
    /// derived.
    /// </summary>
    public void UpdateValues() {
        StopTransfers();
        HandleChangeGold();
        HandleChangeCoins();
        HandleXpChange();
        Level = Pool.Model.Owner.Level;
    }

	/// <summary>
	/// Gives the particle's target icon for each type; XP flies to the level text, and unlisted
	/// types return null.
	/// </summary>
	public GameObject GetIconByType(ResourceParticleType rpt){
		switch(rpt){
			case ResourceParticleType.Cash:
				return goldIcon;
			case ResourceParticleType.Coins:
				return coinsIcon;
			case ResourceParticleType.Xp:
				return levelText.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Opens the user profile through a ClubMenuTriggeredEvent; the shop buttons below do the same
	/// with their own menu states.
	/// </summary>
	public void OnPortraitClick() {
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.UserProfile));
	}

	/// <summary>
	/// Only fires a CameraCloseUpEvent with false.
	/// </summary>
	public void CloseMenus() {
        Pool.Observer.FireEvent(new CameraCloseUpEvent(false));
	}

    private void OpenCashShop() {
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.CashShop));
    }

    private void OpenCoinsShop() {
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.CoinsShop));
    }

    private void UpdatePortraitPicture(String url) {
        Pool.Assets.GetSpriteFromUrl(url, HandleProfilePicLoaded);
    }
}
