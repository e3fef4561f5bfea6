/*
 * Switches the main camera between zoomed-in and zoomed-out views, deciding by the CameraAnimation
 * component's isZoomedIn flag.
 */
using UnityEngine;

public class ToggleCameraViewCmd : AbstractCommand
{
	public ToggleCameraViewCmd ()
	{
	}

	protected override void Execute ()
	{
		CameraAnimation cameraAnimation = Camera.main.GetComponent<CameraAnimation> ();
		if (cameraAnimation.isZoomedIn) {
			cameraAnimation.ZoomOut ();
		} else {
			cameraAnimation.ZoomIn ();
		}
	}
}
