/*
 * Base for screens that track whether a transition in or out is running and report its end through
 * two callbacks. Subclasses call In or Out to record the transition, then call the matching
 * protected Invoke method when their animation completes, which resets the type to None. The class
 * also owns at most one sync pop-up: ShowSync creates it, and HideSync or Destroy removes it.
 */
using System;
using UnityEngine;
using Drarorel.Multiplayer.Games;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm;

public abstract class AbstractViewScreen
{
	public Action TransitionInFinished;
	public Action TransitionOutFinished;
	protected TransitionType transitionType;

	private MatchSyncPopUpMediator syncPopUp;

	public virtual void In()
	{
		transitionType = TransitionType.TransitionIn;
	}

	public virtual void Out()
	{
		transitionType = TransitionType.TransitionOut;
	}

	public virtual void Destroy()
	{
		if (syncPopUp != null)
		{
			syncPopUp.Destroy();
		}
	}

	protected void InvokeTransitionInFinished() 
	{
		transitionType = TransitionType.None;
		if (TransitionInFinished != null)
		{
			TransitionInFinished();
		}
	}

	protected void InvokeTransitionOutFinished() 
	{
		transitionType = TransitionType.None;
		if (TransitionOutFinished != null)
		{
			TransitionOutFinished();
		}
	}

	public virtual void ShowSync()
	{
		// A second ShowSync call while the pop-up exists does nothing, so only one sync pop-up is
		// ever open.
		if (syncPopUp == null)
		{
			syncPopUp = Pool.UI.CreatePopUp<MatchSyncPopUpMediator>();
		}
	}

	public virtual void HideSync()
	{
		if (syncPopUp != null)
		{
			syncPopUp.Destroy();
			// Clearing the field lets a later ShowSync create a fresh pop-up.
			syncPopUp = null;
		}
	}

	public virtual void ShowBadConnection()
	{
	}

	public virtual void HideBadConnection()
	{
	}
}
