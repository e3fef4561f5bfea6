using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks the fingers on the screen: each touch, or the left mouse button when there is no touch,
/// is one finger. The list is read from Input once per frame, on first use in that frame.
/// </summary>
public class FingerGestures
{
    public enum SwipeDirection
    {
        None
    }

    public class Finger
    {
        internal int Id;
        internal Vector2 PreviousPosition;

        public Vector2 Position { get; internal set; }

        public Vector2 StartPosition { get; internal set; }

        public bool IsMoving
        {
            get { return Position != PreviousPosition; }
        }
    }

    public interface IFingerList
    {
        int Count { get; }

        Vector2 GetAveragePosition();

        Vector2 GetAverageStartPosition();

        float GetAverageDistanceFromStart();

        bool AllMoving();

        /// <summary>
        /// True when every finger has moved from its start by the average move, give or take the
        /// tolerance in pixels.
        /// </summary>
        bool MovingInSameDirection(float tolerance);
    }

    class FingerList : IFingerList
    {
        internal readonly List<Finger> Fingers = new List<Finger>();

        public int Count
        {
            get { return Fingers.Count; }
        }

        public Vector2 GetAveragePosition()
        {
            Vector2 sum = Vector2.zero;
            foreach (Finger finger in Fingers)
                sum += finger.Position;
            return Fingers.Count == 0 ? sum : sum / Fingers.Count;
        }

        public Vector2 GetAverageStartPosition()
        {
            Vector2 sum = Vector2.zero;
            foreach (Finger finger in Fingers)
                sum += finger.StartPosition;
            return Fingers.Count == 0 ? sum : sum / Fingers.Count;
        }

        public float GetAverageDistanceFromStart()
        {
            float sum = 0f;
            foreach (Finger finger in Fingers)
                sum += Vector2.Distance(finger.Position, finger.StartPosition);
            return Fingers.Count == 0 ? 0f : sum / Fingers.Count;
        }

        public bool AllMoving()
        {
            if (Fingers.Count == 0)
                return false;
            foreach (Finger finger in Fingers)
            {
                if (!finger.IsMoving)
                    return false;
            }
            return true;
        }

        public bool MovingInSameDirection(float tolerance)
        {
            Vector2 average = GetAveragePosition() - GetAverageStartPosition();
            foreach (Finger finger in Fingers)
            {
                if (Vector2.Distance(finger.Position - finger.StartPosition, average) > tolerance)
                    return false;
            }
            return true;
        }
    }

    static readonly FingerList touches = new FingerList();
    static int polledFrame = -1;

    /// <summary>
    /// The fingers down in this frame.
    /// </summary>
    public static IFingerList Touches
    {
        get
        {
            if (polledFrame != Time.frameCount)
            {
                polledFrame = Time.frameCount;
                Poll();
            }
            return touches;
        }
    }

    static void Poll()
    {
        var down = new List<Finger>();
        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    down.Add(Track(touch.fingerId, touch.position));
            }
        }
        else if (Input.GetMouseButton(0))
        {
            down.Add(Track(0, Input.mousePosition));
        }

        // A finger that is no longer down is forgotten, so touching again starts afresh.
        touches.Fingers.Clear();
        touches.Fingers.AddRange(down);
    }

    static Finger Track(int id, Vector2 position)
    {
        Finger finger = touches.Fingers.Find(f => f.Id == id);
        if (finger == null)
        {
            finger = new Finger();
            finger.Id = id;
            finger.StartPosition = position;
            finger.Position = position;
        }
        finger.PreviousPosition = finger.Position;
        finger.Position = position;
        return finger;
    }
}
