using UnityEngine;

/// <summary>
/// Raised whenever an appropriate camera should be set (depending on the game mode)
/// </summary>
public class CameraResetEvent : AbstractEvent
{
	/// <summary>
	/// Camera that listeners should switch to for the current game mode.
	/// </summary>
	public Camera MainCamera;
}
