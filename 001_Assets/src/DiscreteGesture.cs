using UnityEngine;


/// <summary>
/// Base class for discrete gestures
/// </summary>
public class DiscreteGesture : Gesture
{
}
