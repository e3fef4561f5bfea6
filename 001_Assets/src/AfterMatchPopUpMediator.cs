/*
 * Drives the pool after-match pop-up. OnInit reads the finished match from the model and picks the
 * win or lose group, the star count and the reason text. It subscribes to rematch and transaction
 * events and starts a timed chain: StartShowAnimation (coin transfer on a win), then
 * HandleMoneyTransfered (star sounds), then HandleStarsShown (star counter), then
 * HandleStarsTransfered, which fires the finished event and settles the minigame buttons. Rematch
 * changes pass through a property setter that redraws the opponent bubble, and HandleStateChange
 * and DisableAllButtons decide which buttons can be pressed.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.FriendDialogs;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.View.Cue;
using Assets.Scripts.Pool.View.PopUps;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Pool.Events.Club;
using Drarorel.SDK.Providers;

public class AfterMatchPopUpMediator : MediatorWithView<AfterMatchPopUpView>
{
    private long matchXp;
    /// <summary>
    /// Set once in OnInit and read by every later step of the animation chain, so the star count
    /// cannot change mid-animation.
    /// </summary>
    private int starsObtained;

    /// <summary>
    /// World position of the rematch button, captured in OnInit after the show animation starts.
    /// </summary>
    public Vector3 RematchBetTarget;
    private RematchStatusChangedEvent.RematchStatus rematchStatus;

    /// <summary>
    /// Every assignment, including one that repeats the current value, redraws the opponent bubble
    /// through HandleRematchRequestStatusChanged.
    /// </summary>
    private RematchStatusChangedEvent.RematchStatus RematchStatus
    {
        get { return rematchStatus; }
        set
        {
            rematchStatus = value;
            HandleRematchRequestStatusChanged(value);
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        Match match = Pool.Model.Match;
        Stage stage = match.GetStage();
        matchXp = match.GetOwner().Score;
        // Counts the XP thresholds reached: with levels [100, 200, 300] and 250 XP, FindLastIndex
        // returns 1, so two stars; below the first level it returns -1, giving zero stars.
        starsObtained = stage.GetStarXpLevels().FindLastIndex(l => l <= matchXp) + 1;

        // A null winner counts as a loss.
        bool isWin = match.Winner != null && match.Winner.UserID == match.GetOwner().UserID;

        View.WonGroup.SetActive(isWin);
        View.LoseGroup.SetActive(!isWin);
        View.BubbleOpponent.SetActive(false);

        // Hides stars past the earned count; with zero stars, indices 0 to 2 are all touched, so
        // both lists need at least three entries.
        for (var starNumber = 1; starNumber <= 3; starNumber++)
        {
            if (starNumber > starsObtained)
            {
                View.Stars[starNumber - 1].SetActive(false);
                View.TransferedStars[starNumber - 1].SetActive(false);
            }
        }

        // The reward button stays disabled until HandleMoneyTransfered enables it.
        View.ButtonReward.interactable = false;

        SetMinigamesButton(Pool.Model.Owner.Stars);
        SetRepairButton();

        View.ShowingAnimator.SetBool("Win", true);

        View.ReasonText.text = GetLocalizationKeyBy(match.GetOwner().Status, match.GetOpponent().Status);

        // On a win the counter starts at 0 so the transfer callback can count it up; on a loss it
        // shows the stage entry fee.
        View.TextMoney.text = (isWin ? 0 : stage.EntryFee.Amount).ToString("n", FormatingUtils.GroupFormatInfo());

        // These subscriptions are removed in DoDestroy; adding one here without removing it there
        // leaves the handler live after the pop-up is gone.
        Pool.Observer.AddListener<RematchStatusChangedEvent>(HandleRematchStatusChanged);
        Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);

        // A win transfers twice the entry fee, so a fee of 500 sends 1000 coins; a loss passes 0
        // and skips the transfer.
        StartShowAnimation(isWin ? stage.EntryFee.Amount * 2 : 0);
        RematchBetTarget = View.ButtonRematch.transform.position;

        AttachButtonListener("ButtonPlayAgain", HandleRematchButtonPressed);
        AttachButtonListener("ButtonExit", () => Pool.Observer.FireEvent(new BackButtonPressedEvent()));
        AttachButtonListener("Button", () => Pool.Observer.FireEvent(new WheelOfFortuneOpenedEvent()));
        AttachButtonListener("EnoughStars", () => Pool.Observer.FireEvent(new WheelOfFortuneOpenedEvent()));
        AttachButtonListener(View.ButtonRepair.gameObject,
            () =>
            {
                Pool.Observer.FireEvent(new CueRechargeButtonPressedEvent(Pool.Model.Owner.ActiveCue,
                    View.RepairCuePanel.GetRepairPaymentTarget()));
            });
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();

        Pool.Observer.RemoveListener<RematchStatusChangedEvent>(HandleRematchStatusChanged);
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackageButtonPressed);
    }

    /// <summary>
    /// After StartMoneyTransferSec, a nonzero amount fires a coin transfer that rewrites TextMoney
    /// with each integer step, and the next step waits StartStarsAnimationSec; with 0 the wait is 0
    /// and stars follow at once.
    /// </summary>
    private void StartShowAnimation(int wonAmmount)
    {
        View.ShowingAnimator.SetTrigger("Show");

        WaitFor(View.StartMoneyTransferSec, () =>
        {
            float wainTimeSec = 0;
            if (wonAmmount != 0)
            {
                Pool.Observer.FireEvent(new TransferMoneyEvent(new Money(wonAmmount, CurrencyType.COINS), View.ImageMoney.transform.position, 1.4f,
                f => View.TextMoney.text = ((int) f).ToString()));
                wainTimeSec = View.StartStarsAnimationSec;
            }

            WaitFor(wainTimeSec, HandleMoneyTransfered);
        });
    }

    /// <summary>
    /// With no stars, the sounds and counter are skipped and the chain jumps straight to the final
    /// step.
    /// </summary>
    private void HandleMoneyTransfered()
    {
        View.ShowingAnimator.SetTrigger("Show");
        View.ButtonReward.interactable = true;

        if (starsObtained == 0)
        {
            HandleStarsTransfered();
        }
        else
        {
            // Copies the loop index so each delayed sound uses its own star; StarsHitOffsetSec
            // needs at least as many entries as stars earned.
            for (int i = 0; i < starsObtained; i++)
            {
                int effectIndex = i;
                WaitFor(View.StarsHitOffsetSec[effectIndex],
                    () => { Pool.Sfx.PlaySoundOnCam(SfxType.AfterMatch.StarAppears.Effect(effectIndex)); });
            }

            WaitFor(View.StarsShowingAnimationDurationSec,
                HandleStarsShown);
        }
    }

    /// <summary>
    /// Counts the minigame star text up from the pre-match total to the model total, which already
    /// includes this match's stars; two stars run 1.2 × 2 = 2.4 s, passed as 2400 ms, from 8 to 10,
    /// for example.
    /// </summary>
    private void HandleStarsShown()
    {
        View.StarTransfers.SetActive(true);

        var duration = View.StarTransferAnimationDurationSec*starsObtained;
        UI.CustomUpdate(f => SetMinigamesButton((int) f), Pool.Model.Owner.Stars - starsObtained,
            Pool.Model.Owner.Stars, (int) (duration*1000f), o => HandleStarsTransfered(), Easing.Linear);
    }

    /// <summary>
    /// Fires the finished event, then shows the enough or not-enough group, comparing the owner's
    /// stars with the cheapest minigame's entry cost.
    /// </summary>
    private void HandleStarsTransfered()
    {
        Pool.Observer.FireEvent(new AfterMatchResultAnimationFinishedEvent());

        SetMinigamesButton(Pool.Model.Owner.Stars);
        View.EnoughStars.SetActive(CanPlayMinigame());
        View.NotEnoughStars.SetActive(!CanPlayMinigame());
        View.MissingStarsAmount.text = Pool.Defs.Minigames.GetCheapestMinigame().EntryStars.ToString();
        View.StarsGroup.SetActive(false);
    }

    /// <summary>
    /// Returns a localization key; order matters, since an opponent who dropped or gave up outranks
    /// any status of the owner.
    /// </summary>
    private string GetLocalizationKeyBy(MatchPlayerStatus OwnerStatus, MatchPlayerStatus OpponentStatus)
    {
        switch (OpponentStatus)
        {
            case MatchPlayerStatus.DROPPED:
                return "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/ReasonDisconnected";
            case MatchPlayerStatus.GIVE_UP:
                return "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/ReasonGaveUp";
        }

        if (OwnerStatus == MatchPlayerStatus.GIVE_UP || OwnerStatus == MatchPlayerStatus.DROPPED ||
            OwnerStatus == MatchPlayerStatus.TIMEOUT)
            return "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/Lose";

        // A pocketed black ball on the opponent's turn gets its own reason; anything left falls
        // through to the win key.
        if (Pool.Model.Match.IsBlackBallPocketed() && !Pool.Model.Match.IsOwnerTurn())
            return "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/ReasonBlackBall";

        return "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/ReasonWin";
    }

    /// <summary>
    /// Closes with no animation: buttons are disabled and completion is reported at once.
    /// </summary>
    protected override void StartCloseAnimation()
    {
        DisableAllButtons();
        OnCloseAnimationComplete();
    }

    /// <summary>
    /// The request event always fires, but the local status only moves from None to RequestSend;
    /// other states change only through incoming status events.
    /// </summary>
    private void HandleRematchButtonPressed()
    {
        Pool.Observer.FireEvent(new ReMatchButtonPressedEvent());

        if (RematchStatus == RematchStatusChangedEvent.RematchStatus.None)
            RematchStatus = RematchStatusChangedEvent.RematchStatus.RequestSend;
    }

    private void HandleRefuseQuickPackageButtonPressed(RefuseQuickPackageButtonPressedEvent e)
    {
        Pool.Observer.RemoveListener<RefuseQuickPackageButtonPressedEvent>(HandleRefuseQuickPackageButtonPressed);
    }

    private void HandleRematchStatusChanged(RematchStatusChangedEvent e)
    {
        RematchStatus = e.status;
    }

    /// <summary>
    /// Sets the bubble text to a localization key per state; any other status leaves the bubble as
    /// it was.
    /// </summary>
    private void HandleRematchRequestStatusChanged(RematchStatusChangedEvent.RematchStatus status)
    {
        switch (status)
        {
            case RematchStatusChangedEvent.RematchStatus.RequestSend:
                View.BubbleOpponent.SetActive(true);
                View.BubbleOpponentText.text = "Buttons/WAITFORME";
                break;

            case RematchStatusChangedEvent.RematchStatus.Refused:
                View.BubbleOpponent.SetActive(true);
                View.BubbleOpponentText.text = "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/TextDontWant";
                break;

            case RematchStatusChangedEvent.RematchStatus.RequestReceived:
                View.BubbleOpponent.SetActive(true);
                View.BubbleOpponentText.text = "PopUps/AfterMatchPopUp/AftermatchScorePopUp2/TextWantAgain";
                break;

            case RematchStatusChangedEvent.RematchStatus.None:
                View.BubbleOpponent.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// A started transaction locks every button; any other state, while the cue is undamaged,
    /// refreshes the repair panel after 1.5 s, skipped if the mediator was destroyed during the
    /// wait.
    /// </summary>
    private void HandleTransactionStateChange(TransactionStateChangeEvent e)
    {
        if (e.state == TransactionStateChangeEvent.State.Started)
        {
            DisableAllButtons();
        }
        else if (!Pool.Model.Owner.ActiveCue.IsDamaged())
        {
            DelayedActions.WaitFor(1.5f, () =>
            {
                if (!Destroyed)
                {
                    SetRepairButton();
                }
            });
        }
    }

    /// <summary>
    /// Reads the model's current star count, not the animated value.
    /// </summary>
    private bool CanPlayMinigame()
    {
        int cheapestEntryStarts = Pool.Defs.Minigames.GetCheapestMinigame().EntryStars;
        return Pool.Model.Owner.Stars >= cheapestEntryStarts;
    }

    /// <summary>
    /// The text follows the passed value, but the warning and spin flag follow CanPlayMinigame, so
    /// during the counting animation only the text changes.
    /// </summary>
    private void SetMinigamesButton(int stars)
    {
        bool canPlay = CanPlayMinigame();

        View.MinigameStarsText.text = stars.ToString();
        View.MinigameWarning.SetActive(canPlay);
        View.MinigameSpinAnimator.SetBool("freespin", canPlay);
    }

    /// <summary>
    /// The panel always gets the cue, but the repair group is shown, and its show trigger fired
    /// after 1 s, only while the cue is damaged.
    /// </summary>
    private void SetRepairButton()
    {
        var ownerCue = Pool.Model.Owner.ActiveCue;
        View.RepairGroup.gameObject.SetActive(ownerCue.IsDamaged());

        View.RepairCuePanel.SetCue(ownerCue, CuePanelView.CuePanelType.AfterMatch);

        if (ownerCue.IsDamaged())
        {
            DelayedActions.WaitFor(1f, () => { View.RepairGroup.GetComponent<Animator>().SetTrigger("show"); });
        }
    }

    /// <summary>
    /// Waiting enables every button; WaitingForMatch keeps only Exit enabled; any other state
    /// disables them all. Repair also needs a damaged cue.
    /// </summary>
    public void HandleStateChange(AfterMatchState state)
    {
        var ownerCue = Pool.Model.Owner.ActiveCue;

        View.ButtonExit.interactable = state == AfterMatchState.Waiting || state == AfterMatchState.WaitingForMatch;
        View.ButtonRepair.interactable = state == AfterMatchState.Waiting && ownerCue.IsDamaged();
        View.ButtonReward.interactable = state == AfterMatchState.Waiting;

        foreach (var particle in View.MinigameParticles)
        {
            particle.SetActive(state == AfterMatchState.Waiting);
        }

        View.ButtonRematch.interactable = state == AfterMatchState.Waiting;
        View.EnoughStars.GetComponent<Button>().interactable = state == AfterMatchState.Waiting;
    }

    /// <summary>
    /// Used on close and when a transaction starts; the particles are hidden along with the
    /// buttons.
    /// </summary>
    private void DisableAllButtons()
    {
        View.ButtonExit.interactable = false;
        View.ButtonRepair.interactable = false;
        View.ButtonReward.interactable = false;
        View.ButtonRematch.interactable = false;
        View.EnoughStars.GetComponent<Button>().interactable = false;
        foreach (var particle in View.MinigameParticles)
        {
            particle.SetActive(false);
        }
    }
}
