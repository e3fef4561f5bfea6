/*
 * Zooms the main camera out through its CameraAnimation component, which must be present on it.
 */
using UnityEngine;

public class CameraZoomOutCmd : AbstractCommand
{
	public CameraZoomOutCmd ()
	{
	}

	protected override void Execute ()
	{
		CameraAnimation cameraAnimation = Camera.main.GetComponent<CameraAnimation> ();
		cameraAnimation.ZoomOut ();
	}
}
