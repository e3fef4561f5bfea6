/*
 * Recognizes a throw from the averaged finger position. Once fingers have moved past a tolerance,
 * it adds up per-frame movement, restarting that sum and its start time whenever the new motion
 * breaks the accumulated horizontal direction, and computes velocity as summed distance over
 * elapsed time. While the required finger count is held it raises the event every frame. When that
 * count changes it returns Failed or Ended based on velocity, recent motion and distance.
 */
using System;
using System.Linq;
using UnityEngine;

[AddComponentMenu("FingerGestures/Gestures/Throw Recognizer")]
public class ThrowRecognizer : ContinuousGestureRecognizer<ThrowGesture>
{
    public float MinDistance = 0.5f; // minimum required swipe distance in centimeters
    public float MinVelocity = 5f;
    public float MaxDistance;
    public float MoveTolerance = 0.25f;
    public bool ApplySameDirectionConstraint;

    #region implemented abstract members of GestureRecognizer

    public override string GetDefaultEventMessageName()
    {
        return "OnThrow";
    }

    protected override GameObject GetDefaultSelectionForSendMessage(ThrowGesture gesture)
    {
        return gesture.StartSelection;
    }

    protected override bool CanBegin(ThrowGesture gesture, FingerGestures.IFingerList touches)
    {
        if (!base.CanBegin(gesture, touches))
            return false;

        // don't recognize the gesture as a swipe until there is enough movement
        if (touches.GetAverageDistanceFromStart() < ToPixels(MoveTolerance))
            return false;

        // fingers must move for a swipe to be possible
        if (!touches.AllMoving())
            return false;

        // The same-direction check applies only with two or more required fingers and the flag
        // set.
        if (RequiredFingerCount >= 2 && ApplySameDirectionConstraint && !touches.MovingInSameDirection(ToPixels(MoveTolerance)))
            return false;

        return true;
    }

    protected override void OnBegin(ThrowGesture gesture, FingerGestures.IFingerList touches)
    {
        gesture.Position = touches.GetAveragePosition();
        gesture.StartPosition = touches.GetAverageStartPosition();

        // DeltaMove starts as all movement made before recognition, so the first frame's LastDelta
        // holds it, while Move starts at zero.
        gesture.DeltaMove = gesture.Position - gesture.StartPosition;
        gesture.LastDelta = Vector2.zero;
        gesture.LastPos = gesture.Position;
        gesture.Move = Vector3.zero;
        gesture.MoveCounter = 0;
        gesture.Deviation = 0f;
        gesture.Direction = FingerGestures.SwipeDirection.None;
        gesture.Velocity = 0f;
        gesture.StartTime = Time.time;
        gesture.PrevTime = Time.time;
    }

    protected override GestureRecognitionState OnRecognize(ThrowGesture gesture, FingerGestures.IFingerList touches)
    {
        float requiredDistance = ToPixels(MinDistance);

        gesture.Position = touches.GetAveragePosition();

        // With the wrong finger count, DeltaMove keeps the previous frame's value.
        if (touches.Count == RequiredFingerCount)
        {
            gesture.LastDelta = gesture.DeltaMove;
            gesture.DeltaMove = gesture.Position - gesture.LastPos;
            gesture.Move += gesture.DeltaMove;
        }

        float dist;

        if (gesture.DeltaMove.sqrMagnitude > 0)
        {
            // Resets when the signs disagree: for example Move.x of -30 with a delta of +4 makes
            // Move that 4-pixel delta and restarts timing at the previous frame. A zero or
            // negative Move.x with a delta of zero x also resets.
            if ((gesture.Move.x > 0) == (gesture.DeltaMove.x < 0))
            {
                gesture.Move = gesture.DeltaMove;
                gesture.StartTime = gesture.PrevTime;
            }
        }

        //we only care about one direction
        dist = gesture.Move.magnitude;
    
        // For example, 300 pixels over 0.2 seconds gives 1500 pixels per second.
        if (gesture.ElapsedTime > 0)
            gesture.Velocity = dist / gesture.ElapsedTime;
        else
            gesture.Velocity = 0;

        if (gesture.DeltaMove.sqrMagnitude > 0)
         gesture.LastPos = gesture.Position;

        gesture.PrevTime = Time.time;
      
        gesture.MoveCounter++;

        if (touches.Count != RequiredFingerCount)
        {
            // After more than two frames, a release slower than MinVelocity fails.
            if (gesture.MoveCounter > 2 && gesture.Velocity < ToPixels(MinVelocity))
                return GestureRecognitionState.Failed;

            // Two consecutive zero deltas mean the fingers had stopped before the count changed.
            if (gesture.LastDelta.sqrMagnitude == 0 && gesture.DeltaMove.sqrMagnitude == 0)
                return GestureRecognitionState.Failed;

            if (touches.Count < RequiredFingerCount)
            {
                // At least one pixel is required even when MinDistance converts to zero.
                if (gesture.Move.magnitude < Mathf.Max(1, requiredDistance))
                    return GestureRecognitionState.Failed;
           
                return GestureRecognitionState.Ended;
            }
            else
            {
                // With more fingers than required, the gesture ends without a distance check.
                return GestureRecognitionState.Ended;
            }
        }

        RaiseEvent(gesture);
        return GestureRecognitionState.InProgress;
    }


    #endregion
}
