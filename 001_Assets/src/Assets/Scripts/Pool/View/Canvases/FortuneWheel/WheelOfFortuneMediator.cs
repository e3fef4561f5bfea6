/*
 * Drives a fortune-wheel minigame screen: it lays out MaxItems prize items on a circle, lets the
 * player drag and fling the wheel, then spins it and brings it to rest on the slot delivered by a
 * MinigameWinSlotAssignedEvent. A throw gesture feeds OnDrag, OnSwipe or OnSwipeFail. A swipe sets
 * the direction and start speed, fires a spinning-started event and waits for either a win-slot
 * event or a failed event. Update advances currentDegRotation while needUpdate is set, and every
 * rotation change goes through OnRotationChanged, which also moves the pointer and plays tick
 * sounds. Once the slowdown tween has ended and the win slot is known, a linear tween lands on the
 * slot, an animator clip finishes the motion and the centre item is highlighted.
 * OnFinishedAnimParticles then reverts the item, and Reset prepares the next spin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Drarorel.ClientSDK.Core.Tweener;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Content;
using Drarorel.Net;
using Drarorel.Multiplayer.Games;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Minigame;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Multiplayer.Products;
using UnityEngine.UI;
using Random = System.Random;

namespace Assets.Scripts.Pool.View.Canvases.FortuneWheel {

    public class WheelOfFortuneMediator : BaseMediator {

        [SerializeField]
        private GameObject ItemPrefab;
        [SerializeField]
        private GameObject ParticlePrefab;

        /// <summary>
        /// Picks the final animator clip variant when FinalTypeAnimation is -1; it is created at
        /// the end of SetWofData.
        /// </summary>
        private Random random;
        /// <summary>
        /// Winning slot index from MinigameWinSlotAssignedEvent; -1 means not yet known, which
        /// holds CheckAndStartHelpingAnimation back.
        /// </summary>
        private int winSlot;
        /// <summary>
        /// Wheel tier from 1 to 3, selecting the Bronze, Silver or Gold objects and the item prefab
        /// index (starCount - 1); OnInit sets it to 3.
        /// </summary>
        private short starCount;

        /// <summary>
        /// Camera far clip plane saved in OnInit and restored in DoDestroy.
        /// </summary>
        private float mainCameraFarClipPlane;

        [Header("Items Placement settings")]
        public int MaxItems;
        public float DegreesPerItem;
        public bool DraggingAllowed = true;

        public float Radius = 500f;
        /// <summary>
        /// Angle between neighbouring items in radians, used to place items on the circle.
        /// </summary>
        private float deltaRad;
        /// <summary>
        /// Last rotation applied to the items parent, including the animator's y angle; tick
        /// detection, getCenterElement, OnSwipeFail and Reset all read it.
        /// </summary>
        private float prevRotation;

        /// <summary>
        /// While true, Update advances the wheel every frame by currentItemSpeed.
        /// </summary>
        private bool needUpdate = false;
        private bool startingAnimationRunning;
        private bool swipeFailed = false;

        public int StartingElementNumber = 3;

        /// <summary>
        /// Start speed in items per second taken from the swipe and clamped by CalcStartSpeed.
        /// </summary>
        private float itemsPerSecond;
        /// <summary>
        /// Wheel angle in degrees, without the animator's contribution.
        /// </summary>
        private float currentDegRotation;
        /// <summary>
        /// Resting angle that drags start from and failed swipes return to; Reset snaps it to a
        /// whole item.
        /// </summary>
        private float startingDegRotation;
        private float currentItemSpeed;
        /// <summary>
        /// Spin direction: 0 before a swipe, otherwise +1 or -1, taken from the opposite sign of
        /// the swipe's horizontal move.
        /// </summary>
        private int direction = 0;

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
        private float DeltaSpeedToAim = 3f;
        private bool createNew = true;
        /// <summary>
        /// canDrag gates gestures and a new spin; canAnim is cleared on a swipe and blocks dragging
        /// and swiping until Reset.
        /// </summary>
        private bool canDrag = true;
        private bool canAnim = true;

        private Transform itemsPlaceHolder;
        private Transform itemsParent;
        private Animator itemsAnimator;
        private PointerAnimator pointerAnimator;
        private FortuneWheelItemGenerator generator;
        public FortuneWheel3DItemMediator finalItem;
        private Animator FrameAnimator;
        private ResourceParticleMediator particle;

        /// <summary>
        /// Items kept in creation order; an item's position in this list is the index that
        /// getCenterElement walks to.
        /// </summary>
        private LinkedList<FortuneWheel3DItemMediator> items;

        protected override void OnInit() {
            base.OnInit();
            this.starCount = 3;
            // Items share the full circle equally, e.g. 12 items give 30 degrees each; the % 360
            // in getCenterElement relies on MaxItems * DegreesPerItem being 360.
            DegreesPerItem = 360f / MaxItems;
            // Shrinks the main camera's far plane to one unit beyond its near plane while the
            // wheel is open; DoDestroy restores the saved value.
            this.mainCameraFarClipPlane = UnityEngine.Camera.main.farClipPlane;
            UnityEngine.Camera.main.farClipPlane = UnityEngine.Camera.main.nearClipPlane + 1.0f;
            this.pointerAnimator = this.GetComponentFromChildWithName<PointerAnimator>("WheelOfFortunePointerAnimated");
            // Converts the threshold into the pointer's angle units, because OnRotationChanged
            // scales angles by Deviation / 4; with the defaults this gives 3 * 40 / 4 = 30.
            this.pointerAnimator.MaxAngleEffects = this.MaxAngleEffects * this.Deviation / 4f;
            this.itemsAnimator = this.GetComponentFromChildWithName<Animator>("WheelPlaceHolderAnimatorHolder");
            this.itemsParent = GetChildGameObject("WheelPlaceholderoErase").transform;
            this.FrameAnimator = this.GetComponentFromChildWithName<Animator>("Frame");
            // With starCount 3, only the Gold objects stay active.
            SetTypeWheel("Bronze", this.starCount == 1);
            SetTypeWheel("Silver", this.starCount == 2);
            SetTypeWheel("Gold", this.starCount == 3);
            SetWofData();
        }

        private void SetTypeWheel(string type, bool visible) {
            var objectGO = GetChildGameObject("WOFStatic_" + type);
            objectGO.SetActive(visible);
            GetChildGameObject("wheelpointer" + type).SetActive(visible);
            GetChildGameObject("wheel" + type).SetActive(visible);
            GetChildGameObject("Frame" + type).SetActive(visible);
        }

        private void SetWofData() {
            var currentWofMinigame = Pool.Defs.Minigames.GetMinigame(MinigameTypes.Wheel);
            var wofSlots = new Collection<Money>(currentWofMinigame.Slots());

            // The generator fills the items from the wheel minigame's slot list.
            this.generator = new FortuneWheelItemGenerator(wofSlots.ToList());

            this.items = new LinkedList<FortuneWheel3DItemMediator>();
            this.deltaRad = this.DegreesPerItem * Mathf.Deg2Rad;

            for (int i = 0; i < this.MaxItems; i++) {
                var itemObject = InstantiateChild(this.ItemPrefab, this.itemsParent);
                itemObject.name = " item_fortune" + i;
                var item = itemObject.GetComponent<FortuneWheel3DItemMediator>();
                // The item prefab variant follows the wheel tier.
                item.PrefabIndex = this.starCount - 1;
                this.ReInitItem(item, i);
                this.items.AddLast(item);
            }
            this.random = new Random();
        }

        protected override void DoDestroy() {
            UnityEngine.Camera.main.farClipPlane = mainCameraFarClipPlane;
            base.DoDestroy();
        }

        public void OnFinishedAnimParticles() {
            this.OnPrizeClaimed();
        }

        /// <summary>
        /// Removes both listeners so only the first of the two answers is handled; the landing then
        /// starts once the slowdown tween has also finished.
        /// </summary>
        private void HandleWinSlotAssigned(MinigameWinSlotAssignedEvent e) {
            Pool.Observer.RemoveListener<MinigameWinSlotAssignedEvent>(HandleWinSlotAssigned);
            Pool.Observer.RemoveListener<MinigameFailedEvent>(HandleMinigameFailed);
            this.winSlot = e.WinningSlot;
            this.CheckAndStartHelpingAnimation();
        }

        private void HandleMinigameFailed(MinigameFailedEvent e) {
            Pool.Observer.RemoveListener<MinigameWinSlotAssignedEvent>(HandleWinSlotAssigned);
            Pool.Observer.RemoveListener<MinigameFailedEvent>(HandleMinigameFailed);
            // Reset must run first because it sets canAnim back to true; without that, OnSwipeFail
            // would return at once and the wheel would not tween back to its resting angle.
            Reset();
            OnSwipeFail();
            Pool.Observer.FireEvent(new WheelOfFortuneRewardClaimFinishedEvent());
        }

        private void Update() {
            if (this.needUpdate) {
                // Advance per frame in degrees is items per second times frame time times
                // direction times DegreesPerItem, e.g. 4 * 0.02 * 1 * 30 = 2.4 degrees.
                this.OnRotationChanged(this.currentDegRotation + this.currentItemSpeed * Time.deltaTime * this.direction * this.DegreesPerItem);
            }
        }

        private void OnRotationChanged(float degRotation) {
            this.currentDegRotation = degRotation;
            float yRot = this.itemsAnimator.transform.rotation.eulerAngles.y;

            // Maps the animator's y angle into the range -180..180, so 350 becomes -10, and then
            // adds it to the wheel angle.
            yRot = yRot > 180 ? yRot - 360 : yRot;
            float rotation = degRotation + yRot;
            SetRotYTo(this.itemsParent.gameObject, rotation);

            this.pointerAnimator.SimplifiedDeviation = 0;

            // A jump of more than a fifth of an item in one call (over 6 degrees with 30 per item)
            // kicks the pointer against the spin direction.
            if (Mathf.Abs(this.prevRotation - rotation) > this.DegreesPerItem / 5.0f)
                this.pointerAnimator.Deviation(-(this.direction) * this.MaxAngleEffects * this.Deviation / 4.0f);

            // Offset from the middle of the current item: rotation 40 with 30 per item gives 10 -
            // 15 = -5, which is passed on as -5 * Deviation / 4, i.e. -50 with the default 40.
            float deviation = Mathf.Sign(rotation) * (Math.Abs(rotation) % this.DegreesPerItem - this.DegreesPerItem / 2.0f);

            this.pointerAnimator.Deviation(deviation * this.Deviation / 4.0f);
            // Plays a tick when the item index under the pointer changes or the rotation crosses
            // the half-item line; with 30 per item, 44 degrees gives index 0 and 46 gives index 1.
            if ((int)((this.prevRotation - this.DegreesPerItem / 2.0f) / this.DegreesPerItem % this.items.Count) !=
                (int)((rotation - this.DegreesPerItem / 2.0f) / this.DegreesPerItem % this.items.Count) ||
                Math.Sign(this.prevRotation - this.DegreesPerItem / 2.0f) != Math.Sign(rotation - this.DegreesPerItem / 2.0f)) {
                Pool.Sfx.PlaySoundOnCam(SfxType.WheelOfFortune.RouletteTick.RandomEffect(), 1.0f, false, 0, 0);
            }

            this.prevRotation = rotation;
        }

        private void StartSpinning() {
            if (!canDrag) return;
            canDrag = false;
            // winSlot -1 keeps the landing from starting until the win-slot event arrives; the
            // listeners are registered before the spinning-started event is fired.
            this.winSlot = -1;
            this.RunAnimation();
            Pool.Observer.AddListener<MinigameWinSlotAssignedEvent>(HandleWinSlotAssigned);
            Pool.Observer.AddListener<MinigameFailedEvent>(HandleMinigameFailed);

            Pool.Observer.FireEvent(new WheelOfFortuneSpinningStartedEvent());
        }

        private void RunAnimation() {
            // A second call while the slowdown tween runs does nothing.
            if (startingAnimationRunning) { return; }

            this.startingAnimationRunning = true;
            this.needUpdate = true;
            // Tweens currentItemSpeed from the swipe speed down to FinalSpeed with an ease-out
            // curve over FinalAnimLength / 2 seconds, and Update turns that speed into rotation.
            // The division is on integers, so 6 gives 3000 ms and 7 also gives 3000 ms.
            TweenerHelper.CustomUpdate(gameObject, (float val) => { this.currentItemSpeed = val; }, Mathf.Abs(this.itemsPerSecond),
                this.FinalSpeed, (int)(FinalAnimLength / 2 * 1000f), (obj) => {
                    // When the slowdown ends, landing is attempted; it only proceeds if the win
                    // slot is already known.
                    this.startingAnimationRunning = false;
                    this.CheckAndStartHelpingAnimation();
                }, Easing.EaseOutExpSq);

            this.pointerAnimator.SimplifiedDeviation = this.direction;
        }

        /// <summary>
        /// Called both from the slowdown callback and from the win-slot handler; the two guards let
        /// it proceed only in whichever of them comes last.
        /// </summary>
        private void CheckAndStartHelpingAnimation() {
            if (this.winSlot < 0) { return; }
            if (this.startingAnimationRunning) { return; }

            // Works in item units: it finds the next win-slot position beyond the current one in
            // the spin direction, then adds MaxItems - FinalAnimLength extra items so the wheel
            // keeps turning before it stops.
            float fullRotation = this.currentDegRotation / DegreesPerItem;
            float finalPos = NextClosestWinSlotRotation(fullRotation);

            if (this.direction > 0)
                finalPos += (MaxItems - FinalAnimLength);
            else
                finalPos -= (MaxItems - FinalAnimLength);

            float pointToRot = finalPos * DegreesPerItem;
            // The duration keeps the current speed. For example, with 12 items, FinalAnimLength 6,
            // direction +1, position 20.3, win slot 5 and StartingElementNumber 3, the target is
            // 26 + 6 = 32 items (960 degrees), reached linearly in 11.7 / 2.2 ≈ 5.3 s.
            float finalAnimationPeriod = Math.Abs(finalPos - fullRotation) / this.currentItemSpeed;
            TweenerHelper.CustomUpdate(gameObject, OnRotationChanged, this.currentDegRotation, pointToRot,
                (int)(finalAnimationPeriod * 1000), OnHelpingRotationAnimationComplete, Easing.Linear
                );
        }

        private void OnHelpingRotationAnimationComplete(object obj) {
            // Chooses the final animator clip: FinalTypeAnimation when it is set, otherwise a
            // random variant 0, 1 or 2.
            var anim = (FinalTypeAnimation != -1) ? FinalTypeAnimation : random.Next(3);
            this.itemsAnimator.SetInteger("AnimVer", anim);
            this.itemsAnimator.SetTrigger(direction <= 0 ? "AnimationStartCCW" : "AnimationStartCW");

            // Speed 0 with needUpdate true keeps OnRotationChanged running each frame at a fixed
            // wheel angle, so the animator's y rotation still moves the items and drives the
            // pointer and the ticks.
            this.needUpdate = true;
            this.currentItemSpeed = 0;
            // The winning item is read after FinalAnimSec, from the rotation reached by then.
            WaitFor(FinalAnimSec, OnFixedAnimComplete);
        }

        private void OnFixedAnimComplete() {
            // Stops the per-frame rotation so prevRotation, and with it the centre item, stays
            // fixed.
            this.needUpdate = false;
            this.finalItem = this.getCenterElement();

            this.finalItem.PlaySelectedAnimation();

            FrameAnimator.Play("New State");
            FrameAnimator.SetBool("Back", false);
            FrameAnimator.SetTrigger("Hit");

            Pool.Sfx.PlaySoundOnCam(SfxType.WheelOfFortune.RouletteItemWon, 1.0f, false, 0, 0);

            // Applause and the spinning-stopped event are both scheduled 2 seconds after the win.
            WaitFor(2f, () => {
                Pool.Sfx.PlaySoundOnCam(SfxType.MatchEnvironment.ApplauseNormal,1.0f, false, 0, 0);
            });
            WaitFor(2.0f, () => {
                Pool.Observer.FireEvent(new WheelOfFortuneSpinningStoppedEvent());
            });
        }

        /// <summary>
        /// Reached through OnFinishedAnimParticles. The frame swings back after 1.3 s; after 2 s
        /// the claim-finished event fires and the wheel is reset for the next spin.
        /// </summary>
        private void OnPrizeClaimed() {
            this.finalItem.PlayRevertAnimation();

            WaitFor(1.3f, () => {
                FrameAnimator.Play("New State");
                FrameAnimator.SetBool("Back", true);
                FrameAnimator.SetTrigger("Hit");
            });

            WaitFor(2.0f, () => {
                Pool.Observer.FireEvent(new WheelOfFortuneRewardClaimFinishedEvent());
                Reset();
            });
        }

        private void OnReturningAnimationComplete(object obj) {
            // Ends the return tween started by OnSwipeFail by allowing gestures again.
            canDrag = true;
        }

        private void OnThrow(ThrowGesture gesture) {
            // Gestures are ignored when dragging is disabled, or while a spin or return tween
            // keeps canDrag false.
            if (!DraggingAllowed)
                return;

            if (!canDrag)
                return;

            switch (gesture.State) {
                // Started needs no action; InProgress follows the finger, Ended flings the wheel,
                // and Failed or any other state sends the wheel back.
                case GestureRecognitionState.Started:
                    break;

                case GestureRecognitionState.Ended:
                    this.OnSwipe(gesture);
                    break;

                case GestureRecognitionState.InProgress:
                    this.OnDrag(gesture);
                    break;
                case GestureRecognitionState.Failed:
                    this.OnSwipeFail();
                    break;
                default:
                    this.OnSwipeFail();
                    break;
            }
        }

        private void OnSwipeFail() {
            if (!canAnim) return;
            // Tweens from the last shown rotation back to startingDegRotation over one second, and
            // blocks gestures until OnReturningAnimationComplete runs.
            TweenerHelper.CustomUpdate(gameObject, OnRotationChanged, this.prevRotation, this.startingDegRotation,
                1000, OnReturningAnimationComplete, Easing.EaseInOut
                );
            canDrag = false;
        }

        private void OnSwipe(ThrowGesture gesture) {
            if (!canAnim) return;
            // The direction is set only once per spin, since Reset clears it. A leftward move
            // gives +1 and a rightward one -1; a zero move gives -1 because Mathf.Sign(0) is 1.
            if (direction == 0)
                direction = -((int)Mathf.Sign(gesture.Move.x));

            // Velocity is divided by the screen width so the start speed does not depend on
            // resolution.
            this.CalcStartSpeed(gesture.Velocity / UnityEngine.Screen.width);
            // From here on, drags and further swipes are ignored until Reset.
            canAnim = false;
            this.StartSpinning();

        }

        private void OnDrag(ThrowGesture gesture) {
            if (!canAnim) return;

            var move = gesture.TotalMove.x;
            move = -move;

            // The rotation follows the total horizontal move from the resting angle, and a full
            // screen width equals four items; e.g. a 270 px move left on a 1080 px screen turns
            // the wheel by one item, 30 degrees with 12 items.
            this.OnRotationChanged(this.startingDegRotation + move / UnityEngine.Screen.width * this.DegreesPerItem * 4f);
        }

        private void CalcStartSpeed(float velocity) {
            // Scales the velocity by 10 and clamps it to MinStartSpeed..MaxStartSpeed; e.g. 0.2
            // gives 2, which is raised to 4 with the defaults.
            this.itemsPerSecond = velocity * 10;
            this.itemsPerSecond = Mathf.Min(MaxStartSpeed, Math.Max(MinStartSpeed, this.itemsPerSecond));
        }

        private FortuneWheel3DItemMediator getCenterElement() {
            // Finds the item index under the pointer. For example, with 30 degrees per item, 12
            // items and prevRotation 100, (115 % 360) / 30 gives 3, plus StartingElementNumber 3
            // makes 6; for a negative direction this is mirrored as 12 - 6 + 6 = 12 and then
            // wrapped to 0.
            int position = (int)((Math.Abs(this.prevRotation) + DegreesPerItem / 2.0f) % 360f / DegreesPerItem) + this.StartingElementNumber;

            if (position >= MaxItems)
                position -= MaxItems;
            if (direction < 0 && position >= 0)
                position = MaxItems - position + MaxItems / 2;
            if (position >= MaxItems)
                position -= MaxItems;

            // Walks the linked list from the first item to that index.
            LinkedListNode<FortuneWheel3DItemMediator> element = this.items.First;

            if (position == 0)
                return element.Value;

            for (int i = 0; i < position; i++) {
                element = element.Next;
            }

            return element.Value;
        }

        private void ReInitItem(FortuneWheel3DItemMediator item, int index) {
            // Assigns new content to the item from the generator.
            generator.GetRandomElement(item, index);
            // When MaxItems is not a multiple of 4, every item shifts by half a step; e.g. 10
            // items add 18 degrees (0.314 rad) to each angle.
            float xCenteringOffset = MaxItems % 4 == 0 ? 0.0f : deltaRad / 2f;
            item.SetPosition(Radius, deltaRad * index + xCenteringOffset);
        }

        private float NextClosestWinSlotRotation(float currentItemRotation) {
            // Uses the same StartingElementNumber offset that getCenterElement adds, then steps by
            // whole turns of MaxItems until the position lies strictly beyond the current one in
            // the spin direction; e.g. 2 becomes 26 when moving forward from 20.3 with 12 items.
            var rotationResult = (float)(this.winSlot - this.StartingElementNumber);

            if (direction < 0) {
                while (rotationResult > currentItemRotation
                    || Math.Abs(rotationResult - currentItemRotation) < float.Epsilon)
                    rotationResult -= MaxItems;
            }
            else {
                while (rotationResult < currentItemRotation || Math.Abs(rotationResult - currentItemRotation) < float.Epsilon)
                    rotationResult += MaxItems;
            }

            return rotationResult;
        }

        private void Reset() {
            int i = 0;
            // Refills every item with new content at its original angle.
            foreach (FortuneWheel3DItemMediator fch in this.items) {
                this.ReInitItem(fch, i++);
            }

            this.currentItemSpeed = 0;
            this.canDrag = true;
            this.canAnim = true;
            this.winSlot = -1;
            this.direction = 0;

            // Puts the animators back into their idle states.
            this.itemsAnimator.Play("nomotion");

            this.FrameAnimator.ResetTrigger("Hit");
            this.FrameAnimator.speed = 1;
            this.FrameAnimator.Play("New State");
            // Snaps the resting angle to the nearest whole item, e.g. prevRotation 95 with 30 per
            // item gives round(3.17) * 30 = 90, so the next drag starts aligned.
            this.startingDegRotation = Mathf.Round(this.prevRotation / this.DegreesPerItem) * this.DegreesPerItem;
        }
    }
}
