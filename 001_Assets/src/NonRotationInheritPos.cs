/*
 * Follows a tracked object's x and z each frame at a fixed height and resets the world rotation.
 * Without a tracked object it stays where it is.
 */
using UnityEngine;

public class NonRotationInheritPos : MonoBehaviour
{
    public GameObject trackedGO;
    public float posY;

    private void Update()
    {
        if (trackedGO != null)
        {
            var pos = trackedGO.transform.position;
            transform.position = new Vector3(pos.x, posY, pos.z);
            transform.rotation = Quaternion.identity;
        }
    }

}
