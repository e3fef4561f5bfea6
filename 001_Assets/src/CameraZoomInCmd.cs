/*
 * Zooms the main camera in through its CameraAnimation component, which must be present on it.
 */
using UnityEngine;

public class CameraZoomInCmd : AbstractCommand
{
	public CameraZoomInCmd ()
	{
	}

	protected override void Execute ()
	{
		CameraAnimation cameraAnimation = Camera.main.GetComponent<CameraAnimation> ();
		cameraAnimation.ZoomIn ();
	}
}
