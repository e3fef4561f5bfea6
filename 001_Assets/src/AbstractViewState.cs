/*
 * Base for view states: subclasses implement In, and Out by default finishes at once by raising
 * TransitionOutFinished.
 */
using UnityEngine;
using Drarorel.ClientSDK.Core;

/// <summary>
/// Base class for view states.
/// </summary>
public abstract class AbstractViewState : MonoBehaviorDrarorel
{
    public abstract void In();
    private bool _isTransiting = false;

    public virtual void Out()
    {
        _isTransiting = true;
        InvokeTransitionOutFinished();
    }

    public event StateEvent TransitionOutFinished;

    public delegate void StateEvent();

    /// <summary>
    /// Subclasses that override Out call this once their exit is done, so listeners learn the state
    /// has left.
    /// </summary>
    protected void InvokeTransitionOutFinished()
    {
        _isTransiting = false;
        if (TransitionOutFinished != null)
        {
            TransitionOutFinished();
        }
    }
}
