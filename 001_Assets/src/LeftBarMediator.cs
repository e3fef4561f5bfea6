/*
 * Drives the club screen's left bar: it keeps the cue, shop, minigames and daily challenge buttons
 * in step with the model and turns clicks into menu or minigame events. Observer events and UI
 * closing refresh individual buttons. Two CountDownTimer objects show the time left on a sale and
 * until the next challenge; when one ends, it clears its field and rebuilds its button, which can
 * start a fresh timer. Enabling the bar schedules a delayed daily challenge hint, and DoDestroy
 * undoes every subscription, timer and pending hint.
 */
using System;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.DailyChallange;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Utils;
using Assets.Scripts.Pool.View.GUIs.LeftBar;
using Assets.Scripts.Utils;
using Assets.Scripts.Common.View.Mediators;
using Facebook.Unity;
using Drarorel.ClientSDK.Core;
using Drarorel.SDK;
using Drarorel.ClientSDK.Core.Tweener;
using UnityEngine;
using UnityEngine.UI;
using Time = Assets.Scripts.Pool.Utils.Time;

public class LeftBarMediator : MediatorWithView<LeftBarView>
{
    /// <summary>
    /// Minimum remaining bonus time passed to GetBonusAvailable when deciding whether to show the
    /// sale look.
    /// </summary>
    public const int MIN_SALE_SHOW_TIME = 60;
    public const float HINT_SHOW_TIME = 5.0f;

    /// <summary>
    /// Menu opened by the shop button. SetShopButton switches it to CashShop when a cash bonus is
    /// available.
    /// </summary>
    private ClubMenuState initialShopState = ClubMenuState.CoinsShop;
    private CountDownTimer shopCountDownTimer;
    private CountDownTimer dailyCountDownTimer;
    private Coroutine showHintCoroutine;
    private bool hintShowed;

    protected override void OnInit()
    {
        base.OnInit();

        Pool.Observer.AddListener<CueAddedEvent>(HandleCuesUpdated);
        Pool.Observer.AddListener<CueChangedEvent>(HandleCuesUpdated);
        Pool.Observer.AddListener<DailyTaskCompletedEvent>(HandleDailyTaskCompleted);
        Pool.Observer.AddListener<DailyChallengeUpdateEvent>(HandleDailyChallengeUpdated);
        Pool.Observer.AddListener<PayablesLoadedEvent>(HandlePayablesLoaded);
        // Closing any UI also refreshes the cue button.
        Pool.UI.Closed += HandleCuesUpdated;

        SetCuesButton();
        SetChallengeButton();
        SetShopButton();

        AttachButtonListener(View.CuesButton.gameObject, () => Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.StandardCuesShop)));
        AttachButtonListener(View.ShopButton.gameObject, () => Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(initialShopState)));
        AttachButtonListener(View.CollectiblesButton.gameObject, () => Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.StandardCollectionShop)));
        AttachButtonListener(View.MinigamesButton.gameObject, () => Pool.Observer.FireEvent(new WheelOfFortuneOpenedEvent()));
        AttachButtonListener(View.ChallengeButton.gameObject, () => Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(ClubMenuState.Challenge)));
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        Pool.Observer.RemoveListener<CueAddedEvent>(HandleCuesUpdated);
        Pool.Observer.RemoveListener<CueChangedEvent>(HandleCuesUpdated);
        Pool.Observer.RemoveListener<DailyTaskCompletedEvent>(HandleDailyTaskCompleted);
        Pool.Observer.RemoveListener<DailyChallengeUpdateEvent>(HandleDailyChallengeUpdated);
        Pool.Observer.RemoveListener<PayablesLoadedEvent>(HandlePayablesLoaded);
        Pool.UI.Closed -= HandleCuesUpdated;

        // Each timer is destroyed only if one is running.
        if (shopCountDownTimer != null) shopCountDownTimer.Destroy();
        if (dailyCountDownTimer != null) dailyCountDownTimer.Destroy();

        KillShowHintCoroutine();
    }

    public override void Start()
    {
        base.Start();

        SetMinigamesButton();
    }

    public override void SetEnable(bool val)
    {
        base.SetEnable(val);

        // Both buttons are refreshed on every enable change, so they show star and challenge
        // changes made while the bar was off.
        SetMinigamesButton();
        SetChallengeButton();

        // Disabling cancels a pending hint. Enabling schedules one HINT_SHOW_TIME seconds later
        // unless it has already run.
        if (!val) KillShowHintCoroutine();

        if (val && !hintShowed)
            showHintCoroutine = DelayedActions.WaitFor(HINT_SHOW_TIME, ShowHint);

    }

    private void HandleCuesUpdated(object obj)
    {
        SetCuesButton();
    }

    private void HandleDailyChallengeUpdated(DailyChallengeUpdateEvent e)
    {
        if (dailyCountDownTimer != null)
        {
            // The old timer is dropped so SetChallengeButton creates a new one from the updated
            // NextStart.
            dailyCountDownTimer.Destroy();
            dailyCountDownTimer = null;
        }

        SetChallengeButton();
    }

    private void HandlePayablesLoaded(PayablesLoadedEvent e)
    {
        SetShopButton();
    }

    private void HandleOfferTimerEnded()
    {
        // Clearing the field lets SetShopButton start a new timer if a sale is still running.
        shopCountDownTimer = null;
        SetShopButton();
    }

    private void HandleChallengeTimerEnded()
    {
        dailyCountDownTimer = null;
        SetChallengeButton();
    }

    private void HandleDailyTaskCompleted(DailyTaskCompletedEvent e)
    {
        for (int i = 0; i < View.ChallengeTaskIcons.Count; i++)
        {
            // Only the icon whose index equals the completed task id is shown.
            View.ChallengeTaskIcons[i].SetActive(e.TaskId == i);
        }
        View.ChallengeNotificationAnimator.SetTrigger("TaskCompleted");
    }

    private void SetCuesButton()
    {
        // Maps damage to a stage by ceiling(damage x 3), capped at 3. For example, damage 0 gives
        // 0, 0.25 gives 1 (0.75 rounded up), 0.4 gives 2 (1.2 rounded up), and anything above 2/3
        // gives 3.
        int cueState = (int)Math.Min(Math.Ceiling(Pool.Model.Owner.ActiveCue.GetDamageAmount() * 3.0f), 3.0f);

        for (int i = 0; i < View.CueButtonStages.Length; i++)
        {
            View.CueButtonStages[i].SetActive(cueState == i);
        }
    }

    private void SetShopButton()
    {
        // The cash bonus is checked first and also sets the shop's opening menu. The coins bonus
        // only switches the button to its sale look.
        bool showCashShop = Pool.Defs.CashPackages.GetBonusAvailable(MIN_SALE_SHOW_TIME);
        if (showCashShop) initialShopState = ClubMenuState.CashShop;
        else showCashShop = Pool.Defs.CoinsPackages.GetBonusAvailable(MIN_SALE_SHOW_TIME);

        GameObject imagePrimary = GetChildGameObject(View.ShopButton.gameObject, "Image");
        GameObject imageSale = GetChildGameObject(View.ShopButton.gameObject, "ImageSale");
        GameObject saleSign = GetChildGameObject(View.ShopButton.gameObject, "SaleSign");

        imagePrimary.SetActive(!showCashShop);
        imageSale.SetActive(showCashShop);
        saleSign.SetActive(showCashShop);
        
        if (showCashShop)
        {
            var textTimer = GetChildGameObject(saleSign.gameObject, "TextTimer");
            // A timer is started only when none exists; while one runs, later calls only toggle
            // images. It counts down to the later of the two bonus end times.
            if (textTimer && shopCountDownTimer == null)
            {
                var endTime = Math.Max(Pool.Defs.CoinsPackages.GetBonusEndTime(),
                    Pool.Defs.CashPackages.GetBonusEndTime());
                shopCountDownTimer = new CountDownTimer(endTime, textTimer.GetComponent<Text>(), 3,
                    Time.TimeMode.Numeral, Time.TimeUnit.Hours, Time.TimeUnit.Seconds);
                shopCountDownTimer.TimerEndedCallback = HandleOfferTimerEnded;
                shopCountDownTimer.Start();
            }
        }
    }

    private void SetMinigamesButton()
    {
        var minEntryCost = Pool.Defs.Minigames.GetCheapestMinigame();

        // The notification shows when a cheapest minigame exists and the owner has at least its
        // entry stars. With no minigame, there is no notification.
        var showNotification = minEntryCost != null && Pool.Model.Owner.Stars >= Pool.Defs.Minigames.GetCheapestMinigame().EntryStars;

        GameObject indicatorImage = GetChildGameObject(View.MinigamesButton.gameObject, "ImageWarning");
        // The warning image is always shown and carries the owner's star count, grouped by
        // FormatingUtils.
        indicatorImage.SetActive(true);

        Animator anim = GetChildGameObject(View.MinigamesButton.gameObject, "Animation").GetComponent<Animator>();
        anim.SetBool("freespin", showNotification);

        Text starsCount = GetChildGameObject(indicatorImage, "Text").GetComponent<Text>();
        starsCount.text = Pool.Model.Owner.Stars.ToString(FormatingUtils.GroupFormatInfo());
    }

    private void SetChallengeButton()
    {
        var daily = Pool.Model.DailyChallenge;

        // With no challenge model, the whole button is hidden.
        if (daily == null)
        {
            View.ChallengeButton.gameObject.SetActive(false);
            return;
        }

        View.ChallengeButton.gameObject.SetActive(true);
        View.ChallengeCompleted.SetActive(daily.Completed);
        View.NextChallenge.gameObject.SetActive(!daily.Completed);

        // A countdown to daily.NextStart is created only if none exists. The label itself is
        // visible only while the challenge is not completed.
        if (View.NextChallenge != null && dailyCountDownTimer == null)
        {
            dailyCountDownTimer = new CountDownTimer(
                Facebook.Unity.Utilities.TotalSeconds(daily.NextStart),
                View.NextChallenge,
                3,
                Time.TimeMode.Numeral,
                Time.TimeUnit.Hours,
                Time.TimeUnit.Seconds
            );
            dailyCountDownTimer.TimerEndedCallback = HandleChallengeTimerEnded;
            dailyCountDownTimer.Start();
        }
    }

    private void ShowHint()
    {
        var dailyChallenge = Pool.Model.DailyChallenge;
        if (dailyChallenge != null && !dailyChallenge.Completed)
        {
            if (dailyChallenge.HasStarted())
                View.ChallengeHintText.text = "GUIs/LeftBar/LeftBar/DailyChallengeHintFinish";
            else
                View.ChallengeHintText.text = "GUIs/LeftBar/LeftBar/DailyChallengeHintAttend";

            View.ChallengeHintAnimator.SetTrigger("Show");
        }

        // This is set even when no hint was displayed, so later enables do not schedule it again.
        hintShowed = true;
        showHintCoroutine = null;
    }

    private void KillShowHintCoroutine()
    {
        if (showHintCoroutine != null)
        {
            // The coroutine is stopped through the CoroutineManager singleton, and the reference
            // is then cleared so a second call does nothing.
            SingletonMono<CoroutineManager>.Instance.KillCoroutine(showHintCoroutine);
            showHintCoroutine = null;
        }
    }
}
