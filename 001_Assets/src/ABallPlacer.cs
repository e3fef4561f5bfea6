/*
 * Lets the player drag the cue ball, which is the first entry in the ball list, across the table
 * with the pointer. A press that hits the finger icon on the Floor layer starts a drag. Each frame
 * while dragging, the hit point is clamped, offset by the finger's local position, and applied
 * only if no other ball is too near. Placing events go out through Pool.Observer, and Destroy
 * removes the aiming listeners added by the constructor.
 */
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ABallPlacer
{
    private const float SEND_CUEBALL_EVENT_INTERVAL = 2.0f;

    /// <summary>
    /// Clamp region for the pointer hit point. Update adds 10 to each edge, or subtracts for the z
    /// floor, so x ends up in 1.65..16.1 and z in 7.66..14.62.
    /// </summary>
    protected Rect cueBallBounds = Rect.MinMaxRect(-8.35f, 2.34f, 6.1f, 4.62f);
    protected float startingYPos = 0.25f;
    protected List<GameObject> balls;
    protected GameObject cue;
    protected GameObject ballPlacerFinger;
    protected GameObject ballPlacerFingerClosed;
    /// <summary>
    /// Not assigned here. It must be set before a drag starts or an aiming event arrives, since
    /// those paths call SetActive on it.
    /// </summary>
    protected GameObject highlight;
    /// <summary>
    /// True from a press on the finger icon until release. While true, Update moves the cue every
    /// frame.
    /// </summary>
    protected bool isCueMoving;
    private float nextBallPlacingTime;

    public ABallPlacer(List<GameObject> balls)
    {
        this.balls = balls;
        // Index 0 is treated as the cue ball, which is why the proximity check starts at index 1.
        cue = balls[0];
        // Both finger objects must exist under a ZeroRotation child of the cue, or Find fails
        // here.
        ballPlacerFinger = cue.transform.Find("ZeroRotation").Find("BallPlaceFinger").gameObject;
        ballPlacerFingerClosed = cue.transform.Find("ZeroRotation").Find("BallPlaceFingerClosed").gameObject;

        SetCueBallIsbeingPlaced(true);
        SetIconHidden(false);

        // This is a virtual call from the constructor, so a derived override runs before the
        // derived constructor body.
        SetCueBallInitialPosition();

        Pool.Observer.AddListener<AimingStatusEvent>(HandleAimBounceState);
        Pool.Observer.AddListener<AimStoppedEvent>(HandleAimStopped);
    }

    public virtual void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (IsPointerOverGameObject())
                return;
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            var floorMask = LayerMask.NameToLayer("Floor");
            // Only the Floor layer is tested. The drag starts only when the hit collider has the
            // same name as the open finger object.
            if (Physics.Raycast(ray, out hit, 100f, 1 << floorMask))
            {
                if (hit.collider.name == ballPlacerFinger.name)
                {
                    isCueMoving = true;
                    SetIconHidden(true);
                    highlight.SetActive(true);
                    ballPlacerFingerClosed.SetActive(true);

                    Pool.Observer.FireEvent(new CueBallPlacingEvent(CueBallPlacingStatus.Started, cue.transform.position));
                }
            }
        }

        if (isCueMoving)
        {
            RaycastHit hit;
    		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // Unlike the press test, this raycast uses every layer.
            if (Physics.Raycast(ray, out hit))
            {
                Vector2 newPos = new Vector2();
                bool inBounds;
                // Clamps x to 10 + xMin .. 10 + xMax. For example, a hit at x = 20 gives 16.1.
                if (hit.point.x > 10.0f + cueBallBounds.xMin)
                    newPos.x = hit.point.x < 10.0f + cueBallBounds.xMax ? hit.point.x : 10.0f + cueBallBounds.xMax;
                else
                    newPos.x = 10.0f + cueBallBounds.xMin;
                if (hit.point.z > 10.0f - cueBallBounds.yMin)
                    newPos.y = hit.point.z < 10.0f + cueBallBounds.yMax ? hit.point.z : 10.0f + cueBallBounds.yMax;
                else
                    newPos.y = 10.0f - cueBallBounds.yMin;

                // The finger's local offset is removed so the finger, not the ball's center, stays
                // under the pointer. A true result means another ball is too close, and the cue
                // stays where it was.
                inBounds = CheckisCueCloseToAnotherBall(new Vector2(newPos.x - ballPlacerFinger.transform.localPosition.x, newPos.y - ballPlacerFinger.transform.localPosition.z));

                if (!inBounds)
                {
                    cue.transform.position = new Vector3(newPos.x - ballPlacerFinger.transform.localPosition.x, startingYPos, newPos.y - ballPlacerFinger.transform.localPosition.z);
                    // The height is reset in local space as well, so startingYPos also holds
                    // relative to the parent.
                    cue.transform.localPosition = new Vector3(cue.transform.localPosition.x, startingYPos, cue.transform.localPosition.z);

                    // Moving events go out at most once per CueBallPlaceSendDelay seconds. The
                    // final position is still sent on release.
                    if (Time.time > nextBallPlacingTime)
                    {
                        Pool.Observer.FireEvent(new CueBallPlacingEvent(CueBallPlacingStatus.Moving, cue.transform.localPosition));
                        nextBallPlacingTime = Time.time + Pool.Defs.Settings.CueBallPlaceSendDelay;
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0) && isCueMoving)
        {
            isCueMoving = false;
            SetIconHidden(false);
            highlight.SetActive(false);
            ballPlacerFingerClosed.SetActive(false);

            Pool.Observer.FireEvent(new CueBallPlacingEvent(CueBallPlacingStatus.Finished, cue.transform.localPosition));
        }
    }

    public virtual void Destroy()
    {
        // The highlight object is destroyed here, not just hidden.
        SetCueBallIsbeingPlaced(false);
        if (ballPlacerFingerClosed != null)
            ballPlacerFingerClosed.SetActive(false);
        GameObject.Destroy(highlight);

        Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimBounceState);
        Pool.Observer.RemoveListener<AimStoppedEvent>(HandleAimStopped);
    }

    protected void SetCueBallIsbeingPlaced(bool isActive)
    {
        if (ballPlacerFinger != null)
            ballPlacerFinger.SetActive(isActive);
    }

    protected void SetIconHidden(bool b)
    {
        if (ballPlacerFinger != null)
            ballPlacerFinger.SetActive(!b);
    }

    /// <summary>
    /// Returns true when any ball other than the cue lies closer than 2.5 cue collider radii to the
    /// point, taken at fixed height 10.0275. For example, with radius 0.1 the limit is 0.25.
    /// </summary>
    protected bool CheckisCueCloseToAnotherBall(Vector2 pos)
    {
        bool inBounds = false;
        for (int i = 1; i < balls.Count; i++)
        {
            float distance = Vector3.Distance(new Vector3(pos.x, 10.0275f, pos.y), balls[i].transform.position);

            if (distance < (cue.GetComponent<Collider>() as SphereCollider).radius * 2.5f)
            {
                inBounds = true;
                break;
            }
        }
        return inBounds;
    }

    public virtual void SetCueBallInitialPosition()
    {
    }

    protected void HandleAimBounceState(AimingStatusEvent e)
    {
        // A starting bounce hides the finger, and any other state shows it again unless the shot
        // was taken. The highlight is turned off in every case.
        if (e.State == AimingStatusState.BounceStarted)
        {
            SetIconHidden(true);
            highlight.SetActive(false);
        }
        else
        {
            if (!e.IsShot)
            {
                SetIconHidden(false);
                highlight.SetActive(false);
            }
        }
    }

    protected void HandleAimStopped(AimStoppedEvent e)
    {
        SetIconHidden(false);
        highlight.SetActive(false);
    }

    /// <summary>
    /// On mobile, each touch is tested by its finger id; elsewhere, the mouse pointer is tested.
    /// </summary>
    private bool IsPointerOverGameObject()
    {
        if (Assets.Scripts.Pool.Utils.PlatformUtils.IsMobile())
        {
            Touch[] touches = Input.touches;
            for (int i = touches.Length - 1; i >= 0; --i)
            {
                if (EventSystem.current.IsPointerOverGameObject(touches[i].fingerId))
                {
                    return true;
                }
            }
        }
        else
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return true;
            }
        }

        return false;
    }
}
