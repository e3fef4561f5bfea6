using UnityEngine;

/// <summary>
/// Base of the components that detect single-finger events (FingerEvent.Detector).
/// </summary>
public abstract class FingerEventDetector : MonoBehaviour
{
}
