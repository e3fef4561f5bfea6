using UnityEngine;

public class ThrowGesture : ContinuousGesture
{
    public ThrowGesture()
    { }

    private Vector2 deltaMove = Vector2.zero;
    private float velocity;
    private FingerGestures.SwipeDirection direction;

    internal int MoveCounter;
    internal float Deviation;

    /// <summary>
    /// Time of the previous recognition frame. On a direction reversal it becomes the new
    /// StartTime.
    /// </summary>
    public float PrevTime;

    internal Vector2 LastPos = Vector2.zero;
    internal Vector2 LastDelta = Vector2.zero;

    /// <summary>
    /// The movement of the finger for the current frame, relative to its position in the previous frame.
    /// </summary>
    public Vector2 DeltaMove
    {
        get { return deltaMove; }
        internal set { deltaMove = value; }
    }

    /// <summary>
    /// Total amount of movement that has occured since the drag first began
    /// </summary>
    public Vector2 TotalMove
    {
        // Measured from the averaged start position, so unlike Move it never restarts on a
        // reversal.
        get { return Position - StartPosition; }
    }

    /// <summary>
    /// Movement summed since the last horizontal reversal. Velocity is derived from its length.
    /// </summary>
    public Vector2 Move { get; internal set; }

    /// <summary>
    /// The drag velocity, in pixels per second
    /// </summary>
    public float Velocity
    {
        get { return velocity; }
        internal set { velocity = value; }
    }

    /// <summary>
    /// The cardinal direction the throw occured. Returns None if no swipe was performed.
    /// </summary>
    public FingerGestures.SwipeDirection Direction
    {
        get { return direction; }
        internal set { direction = value; }
    }
}
