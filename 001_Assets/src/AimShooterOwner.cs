/*
 * Turns the local player's mouse or touch drag on the table floor into an aim direction, a
 * smoothed on-screen aim line, periodic network aim updates, a shot and an analytics record. A
 * press is first routed out as a PointInUICheckEvent, and the PointInUiNotifyEvent handler for the
 * same id then accepts or rejects it by its distance to the cue ball and sets inputHasBegun. While
 * a drag is active, Update sends aim changes and MouseInputUpdate redraws the line each frame. On
 * release, OnInputEnded chooses between shooting and cancelling, and ResetAiming then clears the
 * per-drag state. Camera zoom follows match input and cue-ball placing events, and placing also
 * blocks dragging.
 */
using Assets.Scripts.Pool.Defs;
using Vector2 = UnityEngine.Vector2;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Camera;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.Utils;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Utils;
using Drarorel.Collections;
using Drarorel.DPPE;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Pool = Assets.Scripts.Pool;
using MatchInput = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState.MatchInput;

/// <summary>
/// This component is used on owner's machine only. Used for calculating aiming power and direction
/// and visualize this aiming
/// </summary>
public class AimShooterOwner : AimShooterBase
{
    /// <summary>
    /// Consecutive presses that landed off the cue ball; a press on the ball or ResetAiming sets it
    /// back to zero.
    /// </summary>
    private int wrongTapCount = 0;
    /// <summary>
    /// Set true only when a press lands on the cue ball; OnInputEnded clears it for a drag that is
    /// too short, too quick or blocked at the screen edge.
    /// </summary>
    private bool isEnabledToShoot = false;
    private float clickTime = 0f;
    private Vector3 mouseClickScreen = Vector3.zero;
    private bool inputHasBegun = false;
    private Vector3 mouseDownPositionVect = Vector3.zero;
    private bool isCameraMovedForAiming = false;
    /// <summary>
    /// Index into Input.touches (not a fingerId) of the touch that started aiming; GetInputPosition
    /// and the release check both read that slot.
    /// </summary>
    private int pointerID = 0;

    private Vector2 pointDown = Vector2.zero; // for log trajectory
    private Vector2 pointUp = Vector2.zero; // for log trajectory

    private float sendAimMsgTime = 0;
    /// <summary>
    /// Last aim sent in a PlayerChangedAimEvent; null forces the next check to send.
    /// </summary>
    private AimData lastSendedAimData = null;

    private bool canDrag = true; // can user drag or not(depends for example on ball collection process start)

    private ScreenEdgeCheck screenEdgeCheck;

    /// <summary>
    /// Scales the accepted press radius around the cue ball as ballRadius * (1 +
    /// TOUCH_ACCEPTED_TOLERANCE).
    /// </summary>
    private const float TOUCH_ACCEPTED_TOLERANCE = float.MaxValue;

    private bool sendAim = true;

    private Vector3 lastTouchPosition = new Vector3();
    private bool lastMousePositionSet = false;

    private bool smoothAimReferenceSet = false;
    private Vector3 smoothReferenceVector = new Vector3();

    private float moveSpeed;
    private Vector3 smoothVector = new Vector3();

    /// <summary>
    /// Slow drags turn the shown line by a fraction of the input's turn: coefficient = 0.2 + (speed
    /// / 8) * 1.3, which runs from 0.2 at rest to just under 1.5 near MAX_SMOOTH_SPEED.
    /// </summary>
    private const float SMOOTHING_COEF_MIN = 0.2F;
    private const float SMOOTHING_COEF_MAX = 1.5F;
    private const float SMOOTHING_COEF_RANGE = SMOOTHING_COEF_MAX - SMOOTHING_COEF_MIN;
    private const float MAX_SMOOTH_SPEED = 8f;

    private Vector3 inputAimingVector = new Vector3();

    /// <summary>
    /// Raw aiming vector from the previous frame's input, used to measure how far the input has
    /// turned since then.
    /// </summary>
    private Vector3 lastInputAimingVector = new Vector3();
    /// <summary>
    /// Vector the aim line was last drawn with, which can lag behind the input while smoothing;
    /// only the DrawAimLine override sets it to a drawn vector.
    /// </summary>
    private Vector3 lastShownAimingVector = new Vector3();

    public AimShooterOwner() : base() { }

    public override void Init(GameObject cueBall, MatchPlayer player)
    {
        base.Init(cueBall, player);

        sendAimMsgTime = 0;

        canDrag = true;

        screenEdgeCheck = new ScreenEdgeCheck(false);
    }

	public override void RegisterListeners()
	{
        base.RegisterListeners();

        Pool.Pool.Observer.AddListener<PointInUiNotifyEvent>(HandlePointInUiNotify);
        Pool.Pool.Observer.AddListener<CueBallPlacingEvent>(HandleCueBallPlacing);
    }

    protected override void ResetAiming()
    {
        // Clears all per-drag state; MouseInputUpdate calls this right after OnInputEnded, so the
        // next press starts from zero vectors and an unsent aim.
        base.ResetAiming();

        inputHasBegun = false;

        lastSendedAimData = null;

        canDrag = true;

        isCameraMovedForAiming = false;

        wrongTapCount = 0;

        lastMousePositionSet = false;

        lastInputAimingVector = Vector3.zero;
        lastShownAimingVector = Vector3.zero;
    }

    public override void UnregisterListeners()
	{
        base.UnregisterListeners();

        Pool.Pool.Observer.RemoveListener<PointInUiNotifyEvent>(HandlePointInUiNotify);
        Pool.Pool.Observer.RemoveListener<CueBallPlacingEvent>(HandleCueBallPlacing);
    }

    public override void Update()
    {
        base.Update();

        // Edge tracking and aim sending run only during a drag; input is read until a shot is
        // taken, and that reading is also how a new drag begins.
        if (inputHasBegun)
        {
            screenEdgeCheck.OnInputUpdated(GetInputPosition());

            CheckSendAimMsg();
        }

        // aiming
        if (!isShot)
            MouseInputUpdate();
    }

    protected override void HandleMatchInputChanged(MatchInputChangedEvent e)
    {
        base.HandleMatchInputChanged(e);

        // Entering the Shoot input lets this player aim again: dragging is re-enabled, the
        // previous shot flag is cleared and the camera zooms in on the cue ball; any other input
        // zooms the camera out.
        if(e.Input == MatchInput.Shoot)
        {
            canDrag = true;
            isShot = false;

            // sends tableCamZoomInEvent to move camera to normal position
            Pool.Pool.Observer.FireEvent(new TableCamZoomInEvent(cueBall.transform.position, 3f));
        }
        else
        {
            Pool.Pool.Observer.FireEvent(new TableCamZoomOutEvent());
        }
    }

    private void HandleCueBallPlacing(CueBallPlacingEvent e)
    {
        // While the cue ball is being placed, MouseInputUpdate returns at once, so no drag can
        // start or continue.
        if (e.Status == CueBallPlacingStatus.Started)
        {
            canDrag = false;
        }
        if (e.Status == CueBallPlacingStatus.Finished)
        {
            canDrag = true;
            
            // sends tableCamZoomInEvent to move camera to normal position
            Pool.Pool.Observer.FireEvent(new TableCamZoomInEvent(cueBall.transform.position, 3f));
        }
    }

    private void HandlePointInUiNotify(PointInUiNotifyEvent e)
    {
        // Handles the reply to the check fired from CheckInputBegin; only a press outside UI that
        // carries this component's id can start aiming.
        if (e.Id == "AimShooterOwner" && !e.IsInUI)
        {
            pointerID = e.PointerId;

            Ray ray = Camera.main.ScreenPointToRay(GetInputPosition());
            RaycastHit floorHit;
            // Only the floor layer is hit, so the press is projected onto the table plane within
            // 1000 units.
            int layerMask = 1 << LayerMask.NameToLayer("Floor");

            if (Physics.Raycast(ray, out floorHit, 1000, layerMask))
            {
                // If you touch on a placing finger - it should not interrupt WaitForCueBallPlacementByPlayer method   
                if (floorHit.collider.name == "BallPlaceFinger" || floorHit.collider.name == "BallPlaceFingerClosed")
                {
                    return;
                }
                
                // The hit point is lifted to the cue ball's height, so the distance to the ball is
                // measured in the horizontal plane only.
                Vector3 tempPosition = new Vector3(floorHit.point.x, cueBall.transform.position.y, floorHit.point.z);
                float cueBallSize = ballRadius + ballRadius * TOUCH_ACCEPTED_TOLERANCE;
                float distanceBetweenPoints = Vector3.Magnitude(tempPosition - cueBall.transform.position);
                pointDown = new Vector2(tempPosition.x, tempPosition.z);

                if (distanceBetweenPoints > cueBallSize)
                {
                    // An off-ball press shows a marker for one second and ends here without
                    // setting inputHasBegun.
                    wrongTapCount++;
                    
                    // Touch animation
                    GameObject TouchWasNotOnCueBall = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/AimingLinePrefabs/TouchWasNotOnCueBall"), Vector3.zero, UnityEngine.Quaternion.identity) as GameObject;
                    TouchWasNotOnCueBall.transform.position = tempPosition;
                    TouchWasNotOnCueBall.SetActive(true);

                    DelayedActions.WaitFor(1f, () =>
                    {
                        UnityEngine.Object.Destroy(TouchWasNotOnCueBall);
                    });

                    // Every third miss in a row fires UserCannotAimEvent, for example on misses 3,
                    // 6 and 9, because a press on the ball resets the count.
                    if(wrongTapCount % 3 == 0)
                    {
                        Pool.Pool.Observer.FireEvent(new UserCannotAimEvent());
                    }

                    SendAnalitics("missed-ball");
                    return;
                }
                wrongTapCount = 0;

                mouseClickScreen = GetInputPosition();
                isEnabledToShoot = true;
                clickTime = Time.time;
                // The cue ball's position with y set to zero becomes the origin of every aiming
                // vector in this drag.
                mouseDownPositionVect = cueBall.transform.position;
                mouseDownPositionVect.y = 0;

                lastTouchPosition = floorHit.point;
            }
            inputHasBegun = true;

            // fires event about start aiming
            Pool.Pool.Observer.FireEvent(new AimingStatusEvent(AimingStatusState.Started, false));
        }
    }

    protected override void HandleCueSpinChanged(CueSpinChangedEvent e)
    {
        base.HandleCueSpinChanged(e);

        // Redraws with the last shown vector so the spin-dependent line updates even when the
        // pointer has not moved.
        DrawAimLine(lastShownAimingVector);
    }

    protected virtual void CheckSendAimMsg()
    {
        // Time accumulates until AimSendDelay. After that the aim is compared every frame and sent
        // only when its direction or spin differs from the last one sent, and only a send restarts
        // the timer. For example, with a 0.1 s delay at 60 fps the first comparison comes around
        // the sixth frame.
        sendAimMsgTime += Time.deltaTime;
        if (sendAimMsgTime >= Pool.Pool.Defs.Settings.AimSendDelay)
        {
            // The direction is the negated shootVector, the same sign that Shoot receives in
            // OnInputEnded, converted to physics units.
            AimData aimData = new AimData
            {
                Direction = Assets.Scripts.Pool.Pool.Model.Physics.GetPhxDirection(-shootVector),
                Spin = Assets.Scripts.Pool.Pool.Model.Physics.GetPhxSpin(spin)
            };
            
            if (lastSendedAimData == null || aimData.Direction.X != lastSendedAimData.Direction.X ||
                aimData.Direction.Y != lastSendedAimData.Direction.Y ||
                aimData.Spin.X != lastSendedAimData.Spin.X || aimData.Spin.Y != lastSendedAimData.Spin.Y)
            {
                Pool.Pool.Observer.FireEvent(new PlayerChangedAimEvent(aimData));
                lastSendedAimData = aimData;
                sendAimMsgTime = 0;
            }
        }
    }

    private Vector2 GetInputPosition()
    {
        if (PlatformUtils.IsMobile())
        {
            // Returns zero when the tracked touch slot no longer exists, for example pointerID 1
            // with only one touch left.
            if (Input.touchCount > 0 && pointerID < Input.touchCount)
                return Input.touches[pointerID].position;
            else
                return Vector2.zero;
        }
        else
        {
            return Input.mousePosition;
        }
    }


    /// <summary>
    /// Aiming update for mouse cases
    /// </summary>
    private void MouseInputUpdate()
    {
        if (!canDrag) { return; }

        if (inputHasBegun)
        {
            // On mobile, release means the tracked touch reaching Ended; if that slot has gone,
            // inputEnded stays false and the drag continues.
            bool inputEnded = false;
            if (PlatformUtils.IsMobile())
                inputEnded = Input.touchCount > pointerID &&
                    Input.touches[pointerID].phase == TouchPhase.Ended;
            else
                inputEnded = Input.GetMouseButtonUp(0);

            if (inputEnded)
            {
                inputHasBegun = false;
                OnInputEnded();
                ResetAiming();
            }
            else
            {
                Ray ray = Camera.main.ScreenPointToRay(GetInputPosition());
                RaycastHit floorHit;
                int layerMask = 1 << LayerMask.NameToLayer("Floor");

                if (Physics.Raycast(ray, out floorHit, 1000, layerMask))
                {
                    /// Aiming calculation
                    /// for slow moving calculation
                    Vector3 currentPosition = floorHit.point;
                    Vector3 newAimingVector = GetAimingVector(mouseDownPositionVect, currentPosition);

                    // The first floor hit of a drag draws the raw vector and seeds the values that
                    // later frames compare against.
                    if (!lastMousePositionSet)
                    {
                        lastTouchPosition = floorHit.point;
                        lastInputAimingVector = newAimingVector;

                        DrawAimLine(newAimingVector);
                        lastMousePositionSet = true;
                    }
                    else if (lastTouchPosition != floorHit.point) /// mouse moved
                    {
                        // Speed is in world units per second across the floor; for example, 0.05
                        // units in a 1/60 s frame gives 3, which is below MAX_SMOOTH_SPEED, so
                        // smoothing applies.
                        moveSpeed = Vector3.Distance(lastTouchPosition, floorHit.point) / Time.deltaTime;
                        if (moveSpeed < MAX_SMOOTH_SPEED) /// small speed causes "smoothing"
                        {
                            float angleBefore = Vector3.Angle(lastInputAimingVector, newAimingVector);
                            float angleAfter = Vector3.Angle(lastShownAimingVector, newAimingVector);

                            angleBefore = Math.Min(angleBefore * (SMOOTHING_COEF_MIN + (float)(moveSpeed / MAX_SMOOTH_SPEED) * SMOOTHING_COEF_RANGE), angleAfter);

                            // correct the sign
                            if (Vector3.Cross(lastInputAimingVector, newAimingVector).y < 0)
                                angleBefore = -angleBefore;

                            // draw smoothened aiming line
                            float magnitude = newAimingVector.magnitude;
                            // Vector3.Angle is unsigned, so the sign comes from the cross
                            // product's y. The last shown vector is then turned about the vertical
                            // axis and given the new input's length, so power follows the input
                            // directly while only the direction lags.
                            smoothVector = UnityEngine.Quaternion.AngleAxis(angleBefore, Vector3.up) * lastShownAimingVector;
                            smoothVector = smoothVector.normalized * magnitude;

                            DrawAimLine(smoothVector);
                            lastInputAimingVector = newAimingVector;
                        }
                        else /// big speed - normal aiming
                        {
                            lastInputAimingVector = newAimingVector;
                            DrawAimLine(newAimingVector);
                        }
                    }
                    // Stored after every floor hit so the next frame's speed is measured from this
                    // point.
                    lastTouchPosition = floorHit.point;
                }

                // A second finger that touches down during the drag is reported with an
                // AimBallSecondFingerEvent.
                if (Input.touches.Length > 1)
                {
                    var touch2 = Input.touches[1];
                    if (touch2.phase == TouchPhase.Began)
                    {
                        Pool.Pool.Observer.FireEvent(new AimBallSecondFingerEvent(touch2, Input.mousePosition));
                    }
                }
            }
        }
        else
        {
            // With no active drag, the lines are hidden every frame and the next press is looked
            // for.
            draw.HideAimlines();
            CheckInputBegin();
        }
    }

    private void CheckInputBegin()
    {
        if (PlatformUtils.IsMobile())
        {
            Touch[] touches = Input.touches;

            // A touch over UI stops the scan for this frame; touches at higher indices, already
            // visited by this backward loop, may have fired their checks.
            for (int i = touches.Length - 1; i >= 0; --i)
            {
                if (EventSystem.current.IsPointerOverGameObject(touches[i].fingerId))
                {
                    return;
                }
                if (touches[i].phase == TouchPhase.Began)
                {
                    dragSuccess = false;

                    // The PointerId in the reply becomes the tracked slot in
                    // HandlePointInUiNotify.
                    Pool.Pool.Observer.FireEvent(new PointInUICheckEvent(GetInputPosition(), "AimShooterOwner", pointerID));
                }
            }
        }
        else
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            if (Input.GetMouseButtonDown(0))
            {
                dragSuccess = false;

                Pool.Pool.Observer.FireEvent(new PointInUICheckEvent(GetInputPosition(), "AimShooterOwner", 0));
            }
        }
    }

    private void OnInputEnded()
    {
        // The release is projected onto the floor the same way as the press; a miss only logs
        // out-of-border and skips both the finish event and the cancel message.
        Ray ray = Camera.main.ScreenPointToRay(GetInputPosition());
        RaycastHit floorHit;
        int layerMask = 1 << LayerMask.NameToLayer("Floor");

        if (Physics.Raycast(ray, out floorHit, 1000, layerMask))
        {
            Vector3 currentPosition = floorHit.point;
            Vector3 aimingVec = GetAimingVector(mouseDownPositionVect, currentPosition);

            pointUp = new Vector2(floorHit.point.x, floorHit.point.z);

            // The checks run in order, and the first one that fails names the analytics action:
            // recounted drag length at or under cancelPowerMagnitude, then a press held for less
            // than minTimeBeforeShoot, then the screen-edge guard.
            if (aimingVec.magnitude <= cancelPowerMagnitude)
            {
                isEnabledToShoot = false;
                SendAnalitics(dragSuccess ? "cancel" : "no-drag");
            }
            else if (Time.time - clickTime < minTimeBeforeShoot)
            {
                isEnabledToShoot = false;
                SendAnalitics("click");
            }
            else if (screenEdgeCheck.ShouldPreventShooting(GetInputPosition()))
            {
                isEnabledToShoot = false;
                SendAnalitics("out-of-border");
            }

            // This can still be true only if the press was on the cue ball and all three checks
            // passed.
            if (isEnabledToShoot)
            {
                isShot = true;
                SendAnalitics("ok");
                Shoot(-shootVector);
            }

            // A cancelled drag sends a zero direction so other clients deselect, before the
            // Finished status goes out.
            if (!isShot)
                OnAimCanceled();

            // fires event that aiming stopped
            Pool.Pool.Observer.FireEvent(new AimingStatusEvent(AimingStatusState.Finished, isShot));

            draw.HideAimlines();

            // Clearing these makes the next drag's first floor hit take the seeding branch in
            // MouseInputUpdate.
            lastMousePositionSet = false;
            lastInputAimingVector = Vector3.zero;
            lastShownAimingVector = Vector3.zero;
        }
        else
        {
            SendAnalitics("out-of-border");
        }
    }

    protected override void DrawAimLine(Vector3 rawDirection)
    {
        // Both the smoothing step and the spin redraw read back the vector recorded here.
        lastShownAimingVector = rawDirection;

        // draws aimline
        base.DrawAimLine(rawDirection);
    }


    /// <summary>
    /// Calculates aiming vector from clicked/tapped point to the position of mouse moveing
    /// </summary>
    /// <param name="mouseDownPosition"></param>
    /// <param name="currentPosition"></param>
    /// <returns></returns>
    private Vector3 GetAimingVector(Vector3 mouseDownPosition, Vector3 currentPosition)
    {
        // Measured from the stored cue-ball origin, flattened onto the floor, then reshaped by
        // RecountAimingVector.
        Vector3 forceVec = currentPosition - mouseDownPositionVect;
        forceVec.y = 0;
        forceVec = RecountAimingVector(forceVec);
        return forceVec;
    }

    /// <summary>
    /// Applying non-linear transformation to aiming vector
    /// </summary>
    /// <param name="aimingVector"></param>
    /// <returns></returns>
    private Vector3 RecountAimingVector(Vector3 aimingVector)
    {
        // Lengths at or under cancelPowerMagnitude pass through unchanged. Longer ones become
        // 0.372091 * e^(0.786316 * length) in the same direction; when above the threshold, 1
        // gives about 0.82 and 2 about 1.79, so power grows faster the further the drag goes. The
        // cancel test in OnInputEnded compares against this recounted length.
        float aimingPower = aimingVector.magnitude;
        if (aimingPower > cancelPowerMagnitude)
        {
            float a = 0.372091f;
            float k = 0.786316f;

            float recountedAimingPower = a * Mathf.Exp(k * aimingPower);

            aimingVector = aimingVector.normalized * recountedAimingPower;
        }
        return aimingVector;
    }

    protected override void OnAimCanceled()
    {
        base.OnAimCanceled();

        // sends message with direction (0,0) so that ball is deselected ob other clients
        Pool.Pool.Observer.FireEvent(new PlayerChangedAimEvent(new AimData {Direction = new Vector2i(0, 0)}));
    }

    private void SendAnalitics(string action)
    {
        string matchTypeSt2 = Pool.Pool.Model.MatchAnaliticsData.GetMatchTypeSt2();
        string zoom = isCameraMovedForAiming ? "zoom" : null;
        // Both logged points are shifted by 10 on each axis, scaled by WorldScale and truncated to
        // int; for example, pointDown (12.5, 11) with a scale of 100 logs (250, 100).
        Vector2 filter = new Vector2(10, 10);

        CustomTable parameters = new CustomTable();
        parameters.Add("fromPos", new Vector2i( (int)((pointDown.x - filter.x) * Pool.Pool.Model.Physics.WorldScale()), (int)((pointDown.y - filter.y) * Pool.Pool.Model.Physics.WorldScale())));
        parameters.Add("toPos", new Vector2i((int)((pointUp.x - filter.x) * Pool.Pool.Model.Physics.WorldScale()), (int)((pointUp.y - filter.y) * Pool.Pool.Model.Physics.WorldScale())));

        // Without a room manager the shot order is logged as 0.
        short shotOrderNumber = Pool.Pool.Service.Platform.Context.RoomManager == null
            ? (short)0
            : Pool.Pool.Service.Platform.Context.RoomManager.CurrentTurnId;

        // The duration is in milliseconds since the accepted press; for example, 0.35 s logs 350.
        PoolAnalytics.LogGameActionExt("shot-aim", "match",
            matchTypeSt2,
            null,
            shotOrderNumber,
            (long)((Time.time - clickTime) * 1000),
            0,
            Pool.Pool.Model.Match.MatchID,
            action,
            zoom,
            parameters,
            (byte)Pool.Pool.Model.Match.GetStage().ID);
    }
}
