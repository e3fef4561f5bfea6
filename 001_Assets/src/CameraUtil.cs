using UnityEngine;

/// <summary>
/// Finds scene cameras by the name of their GameObject.
/// </summary>
public static class CameraUtil
{
    /// <summary>
    /// Null when no active object of that name carries a Camera.
    /// </summary>
    public static Camera GetCameraByName(string name)
    {
        GameObject holder = GameObject.Find(name);
        return holder != null ? holder.GetComponent<Camera>() : null;
    }
}
