/*
 * Turns the object each frame to face the assigned camera, or the main camera when none is set.
 * With neither camera, it keeps its rotation.
 */
using Assets.Scripts.Pool;
using UnityEngine;

public class NonRotationInheritBillboard : MonoBehaviorDrarorel
{

    public Camera cam;

    private void Update()
    {
        if (cam != null)
        {
            transform.LookAt(cam.transform.position);

        }
        else if (Camera.main != null)
        {
            transform.LookAt(Camera.main.transform.position);
        }
    }
}
