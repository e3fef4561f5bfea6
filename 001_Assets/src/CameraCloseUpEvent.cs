/*
 * Event describing a camera close-up. Its read-only properties are fixed by whichever of four
 * constructors builds it, and any property a constructor does not set keeps its default.
 */
using UnityEngine;

public class CameraCloseUpEvent : AbstractEvent
{
    public bool CloseUp { get; private set; }
    public Camera ToCamera { get; private set; }
    /// <summary>
    /// True only from the constructor that takes a Camera; false otherwise.
    /// </summary>
    public bool InitData { get; private set; }

    /// <summary>
    /// Null unless passed in; rotation is only ever set together with a position.
    /// </summary>
    public Vector3? TargetPosition { get; private set; }
    public Vector3? TargetRotation { get; private set; }

    public CameraCloseUpEvent(bool closeUp, Camera cam)
    {
        CloseUp = closeUp;
        ToCamera = cam;
        InitData = true;
    }

    public CameraCloseUpEvent(bool closeUp)
    {
        CloseUp = closeUp;
    }

    public CameraCloseUpEvent(bool closeUp, Vector3 targetPosition)
    {
        CloseUp = closeUp;
        TargetPosition = targetPosition;
    }

    public CameraCloseUpEvent(bool closeUp, Vector3 targetPosition, Vector3 targetRotation)
    {
        CloseUp = closeUp;
        TargetPosition = targetPosition;
        TargetRotation = targetRotation;
    } 
}
