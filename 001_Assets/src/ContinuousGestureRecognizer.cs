/*
 * Recognizer for continuous gestures that raises the gesture event on Started, on Ended and on
 * some failures, after the base state handling runs. A failure raises the event only when the
 * previous state was not Possible.
 */
using UnityEngine;
using System.Runtime;


public abstract class ContinuousGestureRecognizer<T> : GestureRecognizerTS<T> where T : ContinuousGesture, new()
{
	protected ContinuousGestureRecognizer() : base()
	{
		
	}

	protected override void Reset(T gesture)
	{
		base.Reset(gesture);
	}
	
	protected override void OnStateChanged(Gesture sender)
	{
		base.OnStateChanged(sender);
		
		T gesture = (T) sender;
		switch (gesture.State)
		{
			case GestureRecognitionState.Started:
				RaiseEvent(gesture);
				break;

			case GestureRecognitionState.Ended:
				RaiseEvent(gesture);
				break;

			case GestureRecognitionState.Failed:
				// A gesture that fails directly from Possible raises no event.
				if (gesture.PreviousState != GestureRecognitionState.Possible)
					RaiseEvent(gesture);
				break;

			default:
				break;
		}
	}
}
