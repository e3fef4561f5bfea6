/*
 * Creates a mediator's optional 3D camera and its UI.
 */
using UnityEngine;

/// <summary>
/// Base class for mediators with a 3D camera.
/// </summary>
public class Mediator3DBase : BaseMediator
{
    protected Camera Camera3D;
    [SerializeField]
    protected Transform CameraParent;
    [SerializeField]
    protected GameObject CameraPrefab;

    protected void Init()
    {
        // Without a camera prefab, Camera3D stays null; the UI is created either way.
        if (CameraPrefab != null)
        {
            GameObject cameraObjectHolder = InstantiateChild(CameraPrefab, CameraParent);
            Camera3D = cameraObjectHolder.GetComponentInChildren<Camera>();
        }
        UI = InstantiateChild(Prefab, UIParent);
    }
}
