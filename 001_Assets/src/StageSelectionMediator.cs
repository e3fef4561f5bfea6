/*
 * Drives a stage-picker screen. It builds the list of regular stages and shows one at a time with
 * its entry fee, double-fee reward and lock or unlock state. The player moves between stages with
 * buttons, page dots or horizontal swipes. Each move goes through StartChangingStage, which
 * cancels running animations, starts a table animation and a poster slide in parallel, and stores
 * the stage ID as the owner's last selection. SelectedStageIndex is static, so all instances share
 * it and OnInit overwrites it. Transaction events block input while a transaction runs and refresh
 * the view once it leaves the Started state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Events.UI;
using Drarorel.ClientSDK.Core;
using Drarorel.Data.Persisted;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK.Providers;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using StageType = Drarorel.Multiplayer.Game.StageType;

public class StageSelectionMediator : MediatorWithView<StageSelectionView>
{
    [SerializeField]
    private float stageArtPositionOffset = 2000.0f;

    [SerializeField]
    private float stageArtMovementSpeed = 0.5f;

    [SerializeField]
    private Sprite PageControlActive;

    [SerializeField]
    private Sprite PageControlInactive;

    public Stage[] Stages { get; private set; }

    public Stage SelectedStage => Stages[SelectedStageIndex];

    /// <summary>
    /// Static, so it outlives this mediator and is shared across instances; OnInit resets it from
    /// the owner's saved last stage.
    /// </summary>
    public static int SelectedStageIndex { get; private set; }

    /// <summary>
    /// Rest position of the art, captured in OnInit; the slide and reset tweens return to it.
    /// </summary>
    private Vector3 defaultStageArtPosition = Vector3.zero;

    private bool returnCamera;

    /// <summary>
    /// False while a transaction is in the Started state; both drag handlers ignore input then.
    /// </summary>
    private bool canInteract = true;

    private PageControl pageControl;

    private Coroutine tableChangeCoroutine;

    private Coroutine posterChangeCoroutine;

    protected override void OnInit()
    {
        base.OnInit();
        // Only REGULAR stages, in definition order; SelectedStageIndex and the page control index
        // into this array.
        Stages = GetStages().ToArray();

        // An ID not in Stages maps to index 0 through GetStageIndexByID.
        int tableStageId = GetStageIndexByID((short)Pool.UI.Table.ActiveTableId);
        SelectedStageIndex = GetStageIndexByID(Pool.Model.Owner.GetLastSelectedStageID());

        pageControl = UI.GetComponentInChildren<PageControl>();
        pageControl.Init(Stages.Length, new Dictionary<PageControl.State, Sprite>()
        {
            { PageControl.State.Active, PageControlActive },
            { PageControl.State.Inactive, PageControlInactive }
        });
        
        if (Stages.Any())
        {
            // The view first shows the stage of the table currently on display, while UpdateView
            // highlights the page dot for SelectedStageIndex.
            UpdateView(Stages[tableStageId]);
            if (tableStageId != SelectedStageIndex)
            {
                // If the saved stage differs, animate toward it: table at index 1 and saved index
                // 3 give direction 1, so the art leaves left and enters from the right.
                StartChangingStage(Stages[SelectedStageIndex], tableStageId <= SelectedStageIndex ? 1 : -1);
            }
        }

        defaultStageArtPosition = View.StageArtImage.transform.position;

        AddListenersToViewComponents();

        Pool.Observer.AddListener<PageControlButtonClicked>(OnPageControlButtonClicked);
        Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChanged);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        
        Pool.Observer.RemoveListener<PageControlButtonClicked>(OnPageControlButtonClicked);
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChanged);
        // Stops table and poster animations still in progress before the table is put back to its
        // rest position.
        KillCoroutines();
        Pool.UI.Table.ResetTablePosition();
    }

    private void OnBackButtonClick()
    {
        Pool.Observer.FireEvent<BackButtonPressedEvent>(new BackButtonPressedEvent());
    }

    private void OnPlayButtonClick()
    {
        if (!CanPlay(PreMatchOpponentType.Random))
        {
            return;
        }
        Play(PreMatchOpponentType.Random);
    }

    private void OnPayUnlockButtonClick()
    {
        // Passes the unlock product and the world position of the cash icon with the confirmation
        // event.
        Pool.Observer.FireEvent<ProductBuyConfirmedEvent>(new ProductBuyConfirmedEvent(SelectedStage.UnlockProduct(), View.UnlockCashImage.transform.position));
    }

    private void OnPreviousButtonClick()
    {
        if (SelectedStageIndex <= 0)
        {
            return;
        }

        // Pre-decrement updates the static index before the stage is read, so the index already
        // points at the new stage while it animates.
        var stage = Stages[--SelectedStageIndex];
        StartChangingStage(stage, -1);
    }

    private void OnNextButtonClick()
    {
        if (SelectedStageIndex >= Stages.Count() - 1)
        {
            return;
        }

        var stage = Stages[++SelectedStageIndex];
        StartChangingStage(stage, 1);
    }

    private void OnFriendMatchButtonClick()
    {
        ShowFriendSelection();
    }

    private void OnBenefitsButtonClick()
    {
        Pool.Observer.FireEvent<BenefitsButtonPressedEvent>(new BenefitsButtonPressedEvent());
    }
    
    private void OnDragOverTouchpad(PointerEventData data)
    {
        if (!canInteract)
        {
            return;
        }
        MoveTable(data);
        MoveStageArt(data);
    }

    private void OnDragOverTouchpadEnd(PointerEventData data)
    {
        if (!canInteract)
        {
            return;
        }
        var distance = data.position.x - data.pressPosition.x;
        // A swipe must cover a twentieth of the screen width, e.g. 54 px on a 1080 px screen;
        // shorter drags snap table and art back.
        var thresholdLimit = Screen.width / 20.0f;
        if (Mathf.Abs(distance) < thresholdLimit)
        {
            Pool.UI.Table.ResetTablePosition();
            ResetStageArtPosition();
            return;
        }

        // Dragging left (negative distance) gives direction 1, the next stage; dragging right
        // gives -1.
        var direction = -(int)Mathf.Sign(distance);
        // Swiping past either end snaps back instead of changing stage.
        if ((SelectedStageIndex >= Stages.Count() - 1 && direction == 1)
            || (SelectedStageIndex <= 0 && direction == -1))
        {
            Pool.UI.Table.ResetTablePosition();
            ResetStageArtPosition();
            return;
        }

        var stage = Stages[SelectedStageIndex += direction];
        StartChangingStage(stage, direction);
    }
    
    private void OnPageControlButtonClicked(PageControlButtonClicked e)
    {
        int oldIndex = SelectedStageIndex;
        var stage = Stages[SelectedStageIndex = e.Index];
        // Direction follows the clicked index relative to the old one; clicking the current dot
        // gives 1 and replays the change to the same stage.
        StartChangingStage(stage, oldIndex <= e.Index ? 1 : -1);
    }

    private void HandleTransactionStateChanged(TransactionStateChangeEvent e)
    {
        canInteract = e.state != TransactionStateChangeEvent.State.Started;
        View.NextButton.interactable = canInteract;
        View.PreviousButton.interactable = canInteract;
        View.PayUnlockButton.interactable = canInteract;
        View.BenefitsButton.interactable = canInteract;
        View.BackButton.interactable = canInteract;

        if (e.state != TransactionStateChangeEvent.State.Started)
        {
            // Refresh after a transaction so lock state and price are redrawn; UpdateView then
            // recomputes Previous and Next from the list edges, overriding the blanket enable
            // above.
            UpdateView(this.SelectedStage);
        }
    }

    private void StartChangingStage(Stage stage, int direction)
    {
        // Killing first lets rapid input restart the animations instead of stacking them.
        KillCoroutines();
        tableChangeCoroutine = CoroutineManager.Instance.RunCoroutine(Pool.UI.Table.ChangeStage(direction, stage));
        posterChangeCoroutine = CoroutineManager.Instance.RunCoroutine(ChangeStage(stage, direction));
        
        // Saved immediately, before the animation finishes.
        Pool.Model.Owner.SetLastSelectedStageID(stage.ID);
    }

    private void KillCoroutines()
    {
        CoroutineManager.Instance.KillCoroutine(tableChangeCoroutine);
        CoroutineManager.Instance.KillCoroutine(posterChangeCoroutine);
    }

    private bool CanChallengeFriends()
    {
        // Both the login manager and the stored network identity must be Facebook.
        return Pool.Service.Platform.LoginManager.IsFacebook && PreferencesBase.Nid.Network == NetworkType.FACEBOOK;
    }

    private bool CanPlay(PreMatchOpponentType type)
    {
        if (SelectedStage.IsLocked())
        {
            return false;
        }

        // CanSpendCurrency reports failure by returning an exception rather than throwing; a
        // non-null result is handed to the observer and play is refused.
        var exception = Pool.Controller.Resources.CanSpendCurrency(SelectedStage.EntryFee.Currency, SelectedStage.EntryFee.Amount, PoolResourceController.Reason.Bet);
        if (exception != null)
        {
            CommonLocator.Observer.ThrowException(exception);
            return false;
        }
        return true;
    }

    private void Play(PreMatchOpponentType type)
    {
        // Disables navigation, play, friend-match and back buttons so another bet event can't be
        // fired from them.
        View.SetButtonsInteractive(false);
        
        Pool.Observer.FireEvent<StageBetPaidEvent>(new StageBetPaidEvent(SelectedStage.ID, type));
        Pool.UI.Table.ShowTableForStage(SelectedStage.ID);
    }

    private IEnumerable<Stage> GetStages()
    {
        return Pool.Defs.Stages.GetAllItems().Where(s => s.Type == StageType.REGULAR);
    }

    private void UpdateView(Stage stage)
    {
        var isLocked = stage.IsLocked();
        var price = stage.UnlockPrice();

        View.StageArtImage.sprite = Pool.Assets.GetSpriteFromCollection($"Illustrations/TableStages/{stage.Key}", stage.Key);
        View.PriceText.text = stage.EntryFee.Amount.ToString("n", FormatingUtils.GroupFormatInfo());
        // The reward shown is twice the entry fee, e.g. a fee of 500 shows 1,000 with group
        // separators.
        View.RewardText.text = (stage.EntryFee.Amount * 2).ToString("n", FormatingUtils.GroupFormatInfo());

        View.LockGroup.SetActive(isLocked);
        View.RankImage.sprite = Pool.Assets.GetRankBadgeSprite(stage.UnlockRank);
        View.RankText.text = stage.UnlockLevel().ToString();

        View.PriceGroup.SetActive(!isLocked);
        View.BottomMenuGroup.SetActive(!isLocked);
        View.UnlockBottomMenuGroup.SetActive(isLocked);
        View.PayUnlockButton.interactable = true;
        // With no unlock price the text is empty and both currency icons are hidden.
        View.UnlockPriceText.text = price != null ? price.Amount.ToString() : string.Empty;
        View.UnlockCashImage.enabled = price != null && price.Currency == CurrencyType.CASH;
        View.UnlockCoinsImage.enabled = price != null && price.Currency == CurrencyType.COIN;
        var rankName = ProviderContainer.GetText().GetText(Pool.Defs.XpValues.GetRankById(stage.UnlockRank).Name);
        // The localized rank name is injected into the unlock message as the "rankname" token.
        View.UnlockText.SetLocalTokenValue("rankname", rankName);

        UpdateButtonState(stage);
        
        // Highlights the dot for SelectedStageIndex, not necessarily for the stage argument.
        pageControl.MakeActive(SelectedStageIndex);
    }

    private IEnumerator ChangeStage(Stage stage, int direction = 1)
    {
        // Art leaves opposite to direction, content is swapped while off screen, then it is placed
        // on the other side and tweened back: for direction 1 it exits to x - 2000 and enters from
        // x + 2000.
        yield return StartCoroutine(MoveStageArtOffScreen(-direction));
        UpdateView(stage);
        View.StageArtImage.transform.position = OffsetVectorOffScreen(defaultStageArtPosition, direction);
        ResetStageArtPosition();
    }

    private void UpdateButtonState(Stage stage)
    {
        // Reference comparison with the ends of the array; with a single stage both buttons are
        // disabled.
        View.PreviousButton.interactable = Stages.First() != stage;
        View.NextButton.interactable = Stages.Last() != stage;
    }

    private void AddListenersToViewComponents()
    {
        // Drag subscriptions are tied to this component's lifetime through AddTo.
        View.TouchpadSelectable.OnDragAsObservable().Subscribe(OnDragOverTouchpad).AddTo(this);
        View.TouchpadSelectable.OnEndDragAsObservable().Subscribe(OnDragOverTouchpadEnd).AddTo(this);

        AttachButtonListener(View.PlayButton.gameObject, OnPlayButtonClick);
        AttachButtonListener(View.BackButton.gameObject, OnBackButtonClick);
        AttachButtonListener(View.PreviousButton.gameObject, OnPreviousButtonClick);
        AttachButtonListener(View.NextButton.gameObject, OnNextButtonClick);
        AttachButtonListener(View.FriendMatchButton.gameObject, OnFriendMatchButtonClick);
        AttachButtonListener(View.PayUnlockButton.gameObject, OnPayUnlockButtonClick);
        AttachButtonListener(View.BenefitsButton.gameObject, OnBenefitsButtonClick);
    }

    private void ShowFriendSelection()
    {
        if (!CanPlay(PreMatchOpponentType.Friends))
        {
            return;
        }

        if (!CanChallengeFriends())
        {
            // Without a Facebook login a login request is fired instead of playing; affordability
            // was already checked above.
            Pool.Observer.FireEvent(new LoginButtonPressedEvent());
            return;
        }
        Play(PreMatchOpponentType.Friends);
    }

    private void MoveStageArt(PointerEventData data)
    {
        var direction = (int)Mathf.Sign(-data.delta.x);

        // Resistance at the edge: dragging toward a stage that doesn't exist doubles the divisor,
        // halving how far the art moves.
        var shouldBreakResistance = (direction < 0 && SelectedStageIsTheFirst()) || (direction > 0 && SelectedStageIsTheLast());
        var movementSpeed = !shouldBreakResistance ? stageArtMovementSpeed : stageArtMovementSpeed * 2.0f;
        // Net movement is delta.x / movementSpeed along x, e.g. delta -10 with speed 0.5 moves the
        // art by -20.
        View.StageArtImage.rectTransform.Translate(Vector3.left * -data.delta.x / movementSpeed);
    }

    private void MoveTable(PointerEventData data)
    {
        // Edge flag for the table: 1 at the last stage, -1 at the first, 0 in between; with one
        // stage the last-stage check wins.
        if (SelectedStageIsTheLast())
        {
            Pool.UI.Table.MoveTable(data.delta, 1);
        }
        else if (SelectedStageIsTheFirst())
        {
            Pool.UI.Table.MoveTable(data.delta, -1);
        }
        else
        {
            Pool.UI.Table.MoveTable(data.delta, 0);
        }
    }

    private void ResetStageArtPosition()
    {
        iTween.MoveTo(View.StageArtImage.gameObject, defaultStageArtPosition, 0.5f);
    }

    private Vector3 OffsetVectorOffScreen(Vector3 vector, float direction)
    {
        // Shifts x by the offset times the sign of direction: 1 gives +2000, -1 gives -2000;
        // Mathf.Sign(0) is 1.
        return vector + (-Vector3.right * stageArtPositionOffset * -Mathf.Sign(direction));
    }

    private IEnumerator MoveStageArtOffScreen(float direction)
    {
        var destination = OffsetVectorOffScreen(defaultStageArtPosition, direction);
        var maxPositionDelta = defaultStageArtPosition - destination;
        var currentPositionDelta = defaultStageArtPosition - View.StageArtImage.transform.position;

        // Shortens the slide by how far the art has already been dragged: 500 units of a 2000
        // offset gives 0.5 - 0.25 = 0.25 s; the magnitude ignores which way it was dragged.
        var duration = 0.5f - currentPositionDelta.magnitude / maxPositionDelta.magnitude;

        iTween.MoveTo(View.StageArtImage.gameObject, destination, duration);
        // Waiting the same duration lets ChangeStage swap content only after the tween has had
        // time to finish.
        yield return new WaitForSeconds(duration);
    }

    private bool SelectedStageIsTheFirst()
    {
        return SelectedStageIndex <= 0;
    }

    private bool SelectedStageIsTheLast()
    {
        return SelectedStageIndex >= Stages.Count() - 1;
    }

    private int GetStageIndexByID(short stageID)
    {
        // Linear scan; a missing ID, or an empty array, yields 0.
        for (var i = 0; i < Stages.Length; i++)
        {
            if (Stages[i].ID == stageID)
            {
                return i;
            }
        }

        return 0;
    }
}
