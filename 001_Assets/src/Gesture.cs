using System;
using UnityEngine;

/// <summary>
/// One gesture as its recognizer tracks it. Changing State tells the recognizer, which raises the
/// gesture's events.
/// </summary>
public abstract class Gesture
{
    GestureRecognitionState state = GestureRecognitionState.Possible;
    GestureRecognitionState previousState = GestureRecognitionState.Possible;

    /// <summary>
    /// Set by the recognizer that owns the gesture; called after each change of State.
    /// </summary>
    internal Action<Gesture> StateChanged;

    protected Gesture()
    { }

    public GestureRecognitionState State
    {
        get { return state; }
        internal set
        {
            // Setting the same state again is not a change, so no event follows.
            if (state == value)
                return;

            previousState = state;
            state = value;

            if (StateChanged != null)
                StateChanged(this);
        }
    }

    public GestureRecognitionState PreviousState
    {
        get { return previousState; }
    }

    /// <summary>
    /// Screen position of the gesture, in pixels.
    /// </summary>
    public Vector2 Position { get; internal set; }

    public Vector2 StartPosition { get; internal set; }

    /// <summary>
    /// Time.time when the gesture began.
    /// </summary>
    public float StartTime { get; internal set; }

    public float ElapsedTime
    {
        get { return Time.time - StartTime; }
    }

    /// <summary>
    /// The object under the fingers when the gesture began, or null.
    /// </summary>
    public GameObject StartSelection { get; internal set; }
}
