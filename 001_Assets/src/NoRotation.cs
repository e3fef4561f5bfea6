/*
 * Overwrites the world rotation with fixed Euler angles after each frame's updates, cancelling any
 * inherited rotation.
 */
using UnityEngine;

public class NoRotation : MonoBehaviour
{
    [SerializeField]
    public Vector3 eulerRot = Vector3.zero;

    private void LateUpdate()
    {
        transform.rotation = Quaternion.Euler(eulerRot);
    }
}
