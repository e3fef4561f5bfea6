/*
 * Base gesture whose Phase maps the recognition state to a continuous phase. Started becomes
 * Started, InProgress becomes Updated, and both Failed and Ended become Ended. Every other state
 * becomes None.
 */
using UnityEngine;


public abstract class ContinuousGesture : Gesture
{
	protected ContinuousGesture() : base ()
	{ }

	/// <summary>
	/// Returns the [phase] that this gesture is currently in
	/// </summary>
	public ContinuousGesturePhase Phase
	{
		get
		{
			
			switch (State)
			{
				case GestureRecognitionState.Started:
					return ContinuousGesturePhase.Started;
				
				case GestureRecognitionState.InProgress:
					return ContinuousGesturePhase.Updated;
				
				// A failed gesture reports Ended, so phase alone does not separate failure from
				// success.
				case GestureRecognitionState.Failed:
				case GestureRecognitionState.Ended:
					return ContinuousGesturePhase.Ended;

				default:
					return ContinuousGesturePhase.None;
			}
		}
	}

}
