/*
 * Runs a 3D wheel-of-fortune screen. On init it shows the bronze, silver or gold wheel for the
 * last match's stars, takes wheel data from the model or asks the gamble service, and lays
 * MaxItems item objects out in a circle. A spin starts from the spin button or a swipe, which
 * queues a roll command; a change in the owner's gatcha rolls then calls RunAnimation. The main
 * tween eases the item speed down toward FinalSpeed while OnSpeedRotationChanged adds it up into
 * _currentItemsRotation; OnRotationChanged turns any rotation into the items' Y angle, pointer
 * deflection and tick sounds. A settle tween and an animator clip follow, then the centred item
 * becomes the prize and claiming queues the reward commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Pool;
using Pool = Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.Commands.Platform;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Utils;
using Drarorel.ClientSDK;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Multiplayer;

public class WheelOfFortuneMediator : BaseMediator
{
    [Header("Items Placement settings")]
    public int MaxItems = 20;
    public float Radius = 500f;
    public int StartingElementNumber = 3;
    [Header("Global rolling animation")]
    public float MaxStartSpeed = 40f;
    public float MinStartSpeed = 4f;
    public int MaxBlurParticleSpeed = 300;
    public int MinBlurParticleSpeed = 10;
    public float FinalSpeed = 2.2f;
    public int FinalAnimLength = 6;
    public int FinalTypeAnimation = -1;
    public float FinalHelpingAnimSec = 2f;
    public float FinalAnimSec = 4f;
    [Header("Pointer Anim Settings")]
    public float Deviation = 40f;
    public float MaxAngleEffects = 3f;
    public float PointerWidth = 1f;

    [SerializeField]
    private GameObject ItemPrefab;
    [SerializeField]
    private GameObject ParticlePrefab;
    private float DeltaSpeedToAim = 3f;
    private System.Random random;
    private TopBarMediator _topBar;
    private WheelOfFortune wofData;
    private int WinSlot;
    private WheelOfFortuneUIMediator _wheelUI;
    private bool _canDrag = true;
    private bool _canAnim = true;
    private bool _createNew = true;

    public float ItemPerDegrees;

    private float _deltaRad;

    private bool _animationStarted;
    private bool _swipeFailed;

    private float _itemsPerSecond;
    private float _currentItemsRotation;
    private int _direction;
    private Transform _itemsPlaceHolder;
    private Transform _itemsParent;
    private Animator _itemsAnimator;
    private PointerAnimator _pointerAnimator;
    private FortuneWheelItemGenerator _generator;
    private FortuneWheel3DItemMediator finalItem;
    private Animator FrameAnimator;
    private ResourceParticleMediator particle;
    private LinkedList<FortuneWheel3DItemMediator> Items;

    private int _prizeAmount;
    public int PrizeAmount
    {
        get
        {
            return _prizeAmount;
        }
        set
        {
            _prizeAmount = value;
        }
    }

    private CurrencyType _prizeId;
    public CurrencyType PrizeId
    {
        get
        {
            return _prizeId;
        }
        set
        {
            _prizeId = value;
        }
    }
    public void SetWinItem(CurrencyType itemID, int amount = 1)
    {
        PrizeId = itemID;
        PrizeAmount = amount;
    }

    private float MainCameraFarClipPlane;

    Money winning;

    protected override void OnInit()
    {
        base.OnInit();
        int stars = 2;
        if (Pool.Pool.Model.LastMatch != null)
        {
            Debug.Log("Stars : " + Pool.Pool.Model.LastMatch.GetOwner().Stars);
            stars = Pool.Pool.Model.LastMatch.GetOwner().Stars;
        }

        _wheelUI = Pool.Pool.UI.CreateViewByID<WheelOfFortuneUIMediator>();
        _wheelUI.mediator3D = this;
        // With the default MaxItems of 20 each slot spans 18 degrees; _deltaRad, pointer
        // deflection, ticks and the centre-item lookup all derive from this.
        ItemPerDegrees = 360f / MaxItems;

        // The far clip plane is saved so DoDestroy can restore it; until then the main camera
        // draws only one unit of depth past its near plane.
        MainCameraFarClipPlane = Camera.main.farClipPlane;
        Camera.main.farClipPlane = Camera.main.nearClipPlane + 1;

        _pointerAnimator = this.GetComponentFromChildWithName<PointerAnimator>("WheelOfFortunePointerAnimated");
        // With the defaults this is 3 * 40 / 4 = 30.
        _pointerAnimator.MaxAngleEffects = MaxAngleEffects * Deviation / 4f;
        _itemsAnimator = this.GetComponentFromChildWithName<Animator>("WheelPlaceHolderAnimatorHolder");
        _itemsParent = GetChildGameObject("WheelPlaceholderoErase").transform;
        FrameAnimator = this.GetComponentFromChildWithName<Animator>("Frame");

        // At most one wheel variant stays visible: stars 1, 2 and 3 pick bronze, silver and gold,
        // and any other count hides all three. With no last match stars stays 2.
        SetTypeWheel("Bronze", stars == 1);
        SetTypeWheel("Silver", stars == 2);
        SetTypeWheel("Gold", stars == 3);

        _topBar = Pool.Pool.UI.GetInstance<TopBarMediator>();

        short stageID;
        var match = Pool.Pool.Model.LastMatch;
        var stage = match?.GetStage();

        // Only a won adventure PvE stage asks for its own stage id; otherwise stage 1 with three
        // stars is requested, while the wheel variant chosen above keeps the earlier star count.
        if (match != null && stage != null && stage.Type == Drarorel.Multiplayer.Game.StageType.ADVENTURE_PVE && match.IsPlayerWinner())
        {
            stageID = stage.ID;
        }
        else
        {
            stars = 3;
            stageID = 1;
        }

        // Wheel data already in the model skips the service request.
        if (Pool.Pool.Model.LastWofData != null)
        {
            SetWofData(Pool.Pool.Model.LastWofData);
        }
        else
        {
            Fake(stageID, stars);
        }

    }

    private void SetTypeWheel(string type, bool visible)
    {
        GameObject wheel = GetChildGameObject("WOFStatic_" + type);
        wheel.SetActive(visible);
        GetChildGameObject("wheelpointer" + type).SetActive(visible);
        GetChildGameObject("wheel" + type).SetActive(visible);
        GetChildGameObject("Frame" + type).SetActive(visible);

    }

    public void Fake(short stageID, int starCount)
    {
        using (IGambleService gss = ServiceProvider.Get<IGambleService>())
        {
            gss.GetWheelOfFortune(stageID, (short)starCount, HandleWofDataLoaded);
        }
    }

    private void HandleWofDataLoaded(CompletionArgs<WheelOfFortune> args)
    {
        if (!args.HasError)
        {
            var wof = args.Result;
            SetWofData(wof);

        }
        else
        {
            Debug.LogError("Error during loading WOF data - " + args.Error);

        }

    }

    private void SetWofData(WheelOfFortune data)
    {
        // WinSlot is used as an index into data.Slots when rolling and claiming.
        IEnumerable<Drarorel.Multiplayer.Money> prizeConfigs = data.Slots;
        var index = data.WinSlot;
        wofData = data;
        WinSlot = index;
        _generator = new FortuneWheelItemGenerator(prizeConfigs.ToList());
        Items = new LinkedList<FortuneWheel3DItemMediator>();

        _deltaRad = ItemPerDegrees * Mathf.Deg2Rad;

        for (int i = 0; i < MaxItems; i++)
        {
            var go = InstantiateChild(ItemPrefab, _itemsParent);
            go.name = " item_fortune" + i;

            var item = go.GetComponent<FortuneWheel3DItemMediator>();
            // Stars 1 to 3 map to prefab indices 0 to 2; with no last match index 1 is used.
            if (Pool.Pool.Model.LastMatch == null)
            {
                item.PrefabIndex = 1;
            }
            else
            {
                item.PrefabIndex = Pool.Pool.Model.LastMatch.GetOwner().Stars - 1;
            }
            ReInitItem(item, i);
            Items.AddLast(item);
        }

        random = new System.Random();

        // From here a change in roll count starts the spin animation through UpdateRolls;
        // DoDestroy unsubscribes.
        Pool.Pool.Model.Owner.Gatcha.OnRollsChange += UpdateRolls;
    }

    public void OnClaimRewardClick()
    {
        // Only coin and cash prizes play the top-bar transfer; as it counts up, finalItem shows
        // the amount still left, and when it ends the items are destroyed and the menu shown.
        // finalItem is set in OnFixedAnimComplete.
        if (Pool.Pool.Model.Owner.Gatcha.Prize.Currency == CurrencyType.COIN || Pool.Pool.Model.Owner.Gatcha.Prize.Currency == CurrencyType.CASH)
        {
            var currantMoney = Pool.Pool.Model.Owner.Gatcha.Prize.Currency == CurrencyType.COIN ? Pool.Pool.Model.Owner.Coins : Pool.Pool.Model.Owner.Cash;
            _topBar.TransferCurrency(Pool.Pool.Model.Owner.Gatcha.Prize.Currency, Pool.Pool.Model.Owner.Gatcha.Prize.Amount,
                                                        containerIconAnimationDuration: 1.4f, parentPosition: Vector3.zero,
                                                        onIncomeIconUpdate: val => finalItem.SetValue((int)(Pool.Pool.Model.Owner.Gatcha.Prize.Amount - val)),
                                                        onAnimationFinished: OnHandleFinishedAnimParticles);
        }

        Debug.Log("Winning: " + wofData.Slots[WinSlot]);

        Pool.Pool.Observer.AddListener<WheelOfFortuneRewardClaimedEvent>(HandleRewardClaimed);
        Pool.Pool.CmdQueue.Add(new ClaimWheelOfFortuneRewardCmd());
    }

    private void HandleRewardClaimed(WheelOfFortuneRewardClaimedEvent e)
    {
        // Currency prizes queue a currency claim; any other prize refreshes user products and
        // keeps the reward money for HandleProductsReceived.
        if (Pool.Pool.Model.Owner.Gatcha.Prize.Currency == CurrencyType.CASH || Pool.Pool.Model.Owner.Gatcha.Prize.Currency == CurrencyType.COIN)
        {
            Pool.Pool.CmdQueue.Add(new WheelOfFortuneClaimCurrencyRewardCmd());
        }
        else
        {
            winning = e.money;
            Pool.Pool.Observer.AddListener<UserProductsReceivedEvent>(HandleProductsReceived);
            Pool.Pool.CmdQueue.Add(new GetUserProductsCmd());
        }
    }

    private void HandleProductsReceived(UserProductsReceivedEvent e)
    {
        Pool.Pool.Observer.RemoveListener<UserProductsReceivedEvent>(HandleProductsReceived);

        // For a non-currency reward the money's Amount is read as a cue id.
        var cue = Pool.Pool.Defs.Cues.GetItemById((short)winning.Amount);
        Pool.Pool.UI
             .ShowPopUp<LoadingScreenPopUpMediator>();
        var mediator = Pool.Pool.UI.ShowPopUp<CueReceivedPopUpMediator>();
        mediator.SetWonCue(cue);
        mediator.OnClosed += HandleCueReceivedMediatorClosed;
    }

    private void HandleCueReceivedMediatorClosed()
    {
        Pool.Pool.UI.ShowState<GameMenuState>();
    }

    private void OnHandleFinishedAnimParticles()
    {
        while (Items.Count > 0)
        {
            var item = Items.First.Value;
            Items.RemoveFirst();

            if (item)
                item.Destroy();
        }
        Pool.Pool.UI.ShowState<GameMenuState>();
    }

    public void OnSpinClick()
    {
        // Button spins always turn in the negative direction, starting at twice FinalSpeed (4.4
        // items per second by default).
        _direction = -1;
        _itemsPerSecond = 2 * FinalSpeed;
        SendCmd();
    }

    private void SendCmd()
    {
        // _canDrag is the guard against a second roll; in this class only
        // OnReturningAnimationComplete sets it true again.
        if (!_canDrag)
        {
            return;
        }
        _canDrag = false;
        _wheelUI.HandleWheelRoll();
        if (wofData != null)
        {
            Pool.Pool.CmdQueue.Add(new WheelOfFortuneRollCmd(wofData.Slots[WinSlot]));
        }
        else
        {
            
            // Without wheel data the roll command carries MaxItems / 2 coins, which is 10 by
            // default.
            Pool.Pool.CmdQueue.Add(new WheelOfFortuneRollCmd(new Money(MaxItems/2, CurrencyType.COIN)));
        }
    }

    public void RunAnimation()
    {
        // Cleared in OnMainRotationAnimationComplete, so a roll change during a spin is ignored.
        if (_animationStarted)
        {
            return;
        }

        _animationStarted = true;

        // Each pass adds one full turn of MaxItems items to the target and records a duration of 3
        // * target / (2 * FinalSpeed + |speed|) seconds in ms, until it reaches 1500. Example with
        // direction -1, WinSlot 5 and the defaults at speed 4.4: target 20 - 5 - 3 + 6 + 10 = 28,
        // duration 84 / 8.8 s, about 9545 ms, so the loop stops after one pass.
        var anums = new LinkedList<float>();
        anums.AddFirst(0);
        var angleDelta = _direction > 0 ? 180 - _currentItemsRotation : _currentItemsRotation;
        var PreStartDelta = (int)Math.Round(angleDelta / ItemPerDegrees);
        while (anums.Last.Value < 1500)
        {
            targetRotationInItems = _direction < 0
                ? (MaxItems * (anums.Count) - WinSlot - StartingElementNumber + FinalAnimLength + MaxItems / 2)
                : (MaxItems * (anums.Count - 1) + WinSlot - StartingElementNumber - FinalAnimLength);

            anums.AddLast((3 * (targetRotationInItems) / (2 * FinalSpeed + Math.Abs(_itemsPerSecond))) * 1000f);
        }

        Debug.Log("_currentItemsRotation : " + _currentItemsRotation + " PreStartDelta  : " + PreStartDelta);
        durationMainAnim = (int)anums.Last.Value;
        // The tween eases from the start speed to FinalSpeed over durationMainAnim ms, passing
        // each value to OnSpeedRotationChanged and calling OnMainRotationAnimationComplete at the
        // end.
        tween = TweenerHelper.CustomUpdate(gameObject, OnSpeedRotationChanged, Math.Abs(_itemsPerSecond),
                                           FinalSpeed, durationMainAnim, OnMainRotationAnimationComplete, Easing.EaseOutExpSq);

        needUpdateParticles = true;

        // OnRotationChanged sets this back to 0 on its next call.
        _pointerAnimator.simplifiedDeviation = _direction;
    }

    private Tweener tween;
    private int targetRotationInItems;
    private int durationMainAnim;
    private ParticleSystem MotionBlur;
    private float blurParticleSpeed;
    private bool needUpdateParticles;
    private float _currentSpeed;
    private void OnSpeedRotationChanged(float val)
    {

        _currentSpeed = val;

        if (tween.TimeLeft(0) > 0)
        {
            // While time is left, the speed becomes what is needed to cover the remaining items in
            // the remaining time. Example: target 28, rotation -180 degrees (10 items), 4000 ms
            // left: 2 * 18 / 4 - 2.2 = 6.8 items per second.
            _currentSpeed = ((2 * (targetRotationInItems - Mathf.Abs(_currentItemsRotation / ItemPerDegrees))) / tween.TimeLeft(0)) * 1000f - FinalSpeed;
        }

        var delta = (float)tween.TimeLeft(0) / durationMainAnim;
        // The weight is the share of time left, so at the start the result is the recomputed speed
        // and it moves toward the tween value near the end; multiplying by _direction sets the
        // turn sign.
        val = _direction * Mathf.Lerp(val, _currentSpeed, delta);
        // Items per second times frame seconds times degrees per item gives this frame's degrees.
        var deltaRotation = Time.deltaTime * val * ItemPerDegrees;

        _currentItemsRotation += deltaRotation;
        OnRotationChanged(_currentItemsRotation);




    }

    private void Update()
    {
        if (needUpdate)
        {
            // After the settle tween this reapplies the exact target angle each frame, so the
            // items follow the animator's Y rotation until OnFixedAnimComplete clears needUpdate.
            OnRotationChanged(_direction * targetRotationInItems * ItemPerDegrees);
        }
    }





    private float _prevRotation;
    private bool needUpdate;

    private void OnRotationChanged(float val)
    {
        if (wofData == null)
        {
            return;
        }
        _pointerAnimator.simplifiedDeviation = 0;
        var currentY = _itemsAnimator.transform.rotation.eulerAngles.y;
        // The animator's Y angle is mapped into the -180 to 180 range before it is added to the
        // wheel rotation.
        currentY = currentY > 180 ? currentY - 360 : currentY;
        var deltaRot = val + currentY;
        SetRotYTo(_itemsParent.gameObject, deltaRot);
        // A jump of more than a fifth of a slot (3.6 degrees by default) between calls kicks the
        // pointer against the turn direction.
        if (Mathf.Abs(_prevRotation - deltaRot) > ItemPerDegrees / 5f)
        {
            _pointerAnimator.Deviation(-_direction * MaxAngleEffects * Deviation / 4f);
        }

        // This is the offset from the slot centre, signed by the rotation. Example at 18 degrees
        // per slot: 25 % 18 = 7, 7 - 9 = -2, times 40 / 4 gives a deflection of -20.
        var innerItemsDeviation = Mathf.Sign(deltaRot) * (System.Math.Abs(deltaRot) % ItemPerDegrees - ItemPerDegrees / 2);
        _pointerAnimator.Deviation(innerItemsDeviation * Deviation / 4f);

        // A tick plays when the half-slot-shifted slot index changes, or when the shifted value
        // changes sign, since truncation toward zero gives index 0 on both sides of zero.
        if ((int)((_prevRotation - ItemPerDegrees / 2) / ItemPerDegrees % Items.Count) != (int)((deltaRot - ItemPerDegrees / 2) / ItemPerDegrees % Items.Count)
            || Math.Sign(_prevRotation - ItemPerDegrees / 2) != Math.Sign(deltaRot - ItemPerDegrees / 2))
        {
            Pool.Pool.Sfx.PlaySoundOnCam(SfxType.WheelOfFortune.RouletteTick.RandomEffect());
        }

        _prevRotation = deltaRot;
    }

    private void OnMainRotationAnimationComplete(object obj)
    {
        Debug.Log(_currentItemsRotation + " vs " + _direction * targetRotationInItems * ItemPerDegrees);

        needUpdateParticles = false;
        // Eases from the reached rotation to the exact target over FinalHelpingAnimSec (2 s by
        // default), then turns on the per-frame follow in Update.
        TweenerHelper.CustomUpdate(gameObject, OnRotationChanged, _currentItemsRotation, _direction * targetRotationInItems * ItemPerDegrees,
                                   (int)(FinalHelpingAnimSec * 1000.0f),
                                   (o) =>
                                   {
                                       needUpdate = true;
                                   }, Easing.EaseOutExpQd);

        // A FinalTypeAnimation of -1 picks a random clip variant from 0 to 2.
        int typeOfAnimation = FinalTypeAnimation == -1 ? random.Next(3) : FinalTypeAnimation;

        _itemsAnimator.SetInteger("AnimVer", typeOfAnimation);
        _itemsAnimator.SetTrigger(_direction > 0 ? "AnimationStartCW" : "AnimationStartCCW");

        _animationStarted = false;
        WaitFor(FinalAnimSec, OnFixedAnimComplete);
    }

    private void OnFixedAnimComplete()
    {
        needUpdate = false;
        finalItem = getCenterElement();
        finalItem.PlaySelectedAnimation();
        _wheelUI.HandleWheelRollEnd();
        FrameAnimator.SetTrigger("Hit");
        Pool.Pool.Sfx.PlaySoundOnCam(SfxType.WheelOfFortune.RouletteItemWon);
        WaitFor(2f, () =>
        {
            Pool.Pool.Sfx.PlaySoundOnCam(SfxType.MatchEnvironment.ApplauseNormal);
        });
    }

    private FortuneWheel3DItemMediator getCenterElement()
    {
        // Shifts the rotation by half a slot, wraps it to one turn, converts it to a slot and
        // offsets it by StartingElementNumber; the negative direction then mirrors the index and
        // moves it half a wheel. Example: rotation -500, 18 degrees, direction -1: 509 % 360 =
        // 149, 149 / 18 gives 8, plus 3 is 11, then 20 - 11 + 10 = 19.
        int index = (int)((Math.Abs(_prevRotation) + ItemPerDegrees / 2) % 360 / ItemPerDegrees) + StartingElementNumber;

        if (index >= MaxItems)
        {
            index -= MaxItems;
        }
        if (_direction < 0 && index >= 0)
        {
            index = MaxItems - index + MaxItems / 2;

        }

        if (index >= MaxItems)
        {
            index -= MaxItems;
        }

        var cur = Items.First;
        if (index == 0)
        {
            return cur.Value;
        }

        // Items follows creation order, so this walks index links from the first item.
        for (int i = 0; i < index; i++)
        {
            cur = cur.Next;
        }

        return cur.Value;

    }

    private void UpdateRolls()
    {
        // Copies the prize from the gatcha model before the spin shows it.
        PrizeId = Pool.Pool.Model.Owner.Gatcha.Prize.Currency;
        PrizeAmount = Pool.Pool.Model.Owner.Gatcha.Prize.Amount;

        RunAnimation();
    }

    private void OnReturningAnimationComplete(object obj)
    {
        _canDrag = true;
    }

    private void OnThrow(ThrowGesture gesture)
    {
        if (!_canDrag)
        {
            return;
        }

        // Started does nothing, InProgress drags the wheel, Ended throws it, and Failed or any
        // other state snaps it back.
        switch (gesture.State)
        {
            case GestureRecognitionState.Started:
                break;

            case GestureRecognitionState.Ended:
                OnSwipe(gesture);
                break;

            case GestureRecognitionState.InProgress:
                OnDrag(gesture);
                break;
            case GestureRecognitionState.Failed:
                OnSwipeFail();
                break;
            default:
                OnSwipeFail();
                break;
        }
    }

    private void OnSwipeFail()
    {
        if (!_canAnim)
        {
            return;
        }

        // Tweens back from the last applied rotation to 0 over one second; dragging stays off
        // until OnReturningAnimationComplete.
        TweenerHelper.CustomUpdate(gameObject, OnRotationChanged, _prevRotation, 0, 1000,
                                               OnReturningAnimationComplete, Easing.EaseInOut);
        _canDrag = false;
    }

    private void OnSwipe(ThrowGesture gesture)
    {
        if (!_canAnim)
        {
            return;
        }
        // The first swipe fixes the direction, opposite to the sign of its horizontal move; later
        // swipes keep it.
        if (_direction == 0)
        {
            _direction = -(int)Mathf.Sign(gesture.Move.x);
        }

        CalcStartSpeed(gesture.Velocity / Screen.width);
        SendCmd();
        // Nothing in this class sets _canAnim back to true, so drags, swipes and snap-backs are
        // ignored after the first throw.
        _canAnim = false;
    }

    private void OnDrag(ThrowGesture gesture)
    {
        if (!_canAnim)
        {
            return;
        }

        var delta = -gesture.TotalMove.x;
        // Dragging a full screen width turns the wheel four slots, 72 degrees by default.
        _currentItemsRotation = ((delta / Screen.width) * ItemPerDegrees) * 4;

        OnRotationChanged(_currentItemsRotation);
    }

    private void CalcStartSpeed(float velocity)
    {
        // Velocity is given in screen widths, scaled by 10 and clamped to
        // MinStartSpeed..MaxStartSpeed: 0.5 gives 5, and 10 is clamped to 40.
        _itemsPerSecond = velocity * 10;
        _itemsPerSecond = Mathf.Min(MaxStartSpeed, Math.Max(MinStartSpeed, _itemsPerSecond));
    }

    private void ReInitItem(FortuneWheel3DItemMediator item, int index)
    {
        _generator.GetRandomElement(item, index);

        // When MaxItems is not a multiple of 4 every item is shifted by half a slot; 20 items need
        // no shift.
        var offset = MaxItems % 4 == 0 ? 0 : _deltaRad / 2;
        item.SetPosition(Radius, _deltaRad * index + offset);
    }

    protected override void DoDestroy()
    {
        // Both listeners and the rolls handler are removed here, and the camera gets back the far
        // clip plane saved in OnInit.
        _wheelUI.Destroy();
        Pool.Pool.Observer.RemoveListener<WheelOfFortuneRewardClaimedEvent>(HandleRewardClaimed);
        Pool.Pool.Observer.RemoveListener<UserProductsReceivedEvent>(HandleProductsReceived);
        Pool.Pool.Model.Owner.Gatcha.OnRollsChange -= UpdateRolls;
        Camera.main.farClipPlane = MainCameraFarClipPlane;
        base.DoDestroy();
    }
}
