using UnityEngine;

/// <summary>
/// Base of the game's MonoBehaviours (mediators, views, view states): instantiating a prefab as a
/// child and setting a single coordinate of a position or rotation.
/// </summary>
public class MonoBehaviorDrarorel : MonoBehaviour
{
    /// <summary>
    /// Clones the prefab under parent, or under this object when no parent is given, keeping the
    /// prefab's local position, rotation and scale.
    /// </summary>
    protected GameObject InstantiateChild(GameObject prefab, Transform parent = null)
    {
        var child = (GameObject)Instantiate(prefab);
        child.transform.SetParent(parent != null ? parent : this.transform, false);
        return child;
    }

    protected void SetXTo(GameObject target, float x)
    {
        var position = target.transform.localPosition;
        position.x = x;
        target.transform.localPosition = position;
    }

    protected void SetYTo(GameObject target, float y)
    {
        var position = target.transform.localPosition;
        position.y = y;
        target.transform.localPosition = position;
    }

    protected void SetZTo(GameObject target, float z)
    {
        var position = target.transform.localPosition;
        position.z = z;
        target.transform.localPosition = position;
    }

    /// <summary>
    /// Angles are in degrees.
    /// </summary>
    protected void SetRotYTo(GameObject target, float y)
    {
        var angles = target.transform.localEulerAngles;
        angles.y = y;
        target.transform.localEulerAngles = angles;
    }

    protected void SetRotZ(float z)
    {
        var angles = this.transform.localEulerAngles;
        angles.z = z;
        this.transform.localEulerAngles = angles;
    }
}
