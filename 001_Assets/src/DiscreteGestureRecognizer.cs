/*
 * Recognizer for discrete gestures. After the base state handling, it raises the event only when
 * the state becomes Ended.
 */
using UnityEngine;


public abstract class DiscreteGestureRecognizer<T> : GestureRecognizerTS<T> where T : DiscreteGesture, new()
{
	protected DiscreteGestureRecognizer() : base ()
	{
		
	}

	protected override void OnStateChanged(Gesture sender)
	{
		base.OnStateChanged(sender);
		
		T gesture = (T)sender;
		
		if (gesture.State == GestureRecognitionState.Ended)
			RaiseEvent(gesture);
	}
	
}
