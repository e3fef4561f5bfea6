/*
 * Moves the camera from a close-up back to the room camera's pose at the end of the tutorial, then
 * fires a CameraAnimationDoneEvent. The close-up listener is held from construction until Disable,
 * and events that request a close-up are ignored.
 */
using Assets.Scripts.Pool.Events.Camera;
using Drarorel.ClientSDK.Core;
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera
{
    public class TutorialEndCameraController : BaseCameraController
    {
	    private float animationTime = .8f;
		public TutorialEndCameraController()
		{
			Pool.Observer.AddListener<CameraCloseUpEvent>(HandleCameraCloseUp);
		}

		public override void Disable()
		{
			base.Disable();
			Pool.Observer.RemoveListener<CameraCloseUpEvent>(HandleCameraCloseUp);
		}

		void HandleCameraCloseUp (CameraCloseUpEvent e)
		{
			if (!e.CloseUp)
			{
				// Stopping the camera's running tweens first keeps an earlier move from fighting
				// this one.
				iTween.Stop(camera.gameObject);
				var position = roomCamera.transform.position;
				var rotation = roomCamera.transform.rotation.eulerAngles;
				iTween.MoveTo(camera.gameObject, iTween.Hash("position", position,
				                                             "time", animationTime, "easetype", iTween.EaseType.easeInQuad));
				// Only the rotation carries the completion callback, and it is named by string, so
				// renaming HandleAnimationComplete breaks it. Both tweens share the duration and
				// easing, so they end together.
				iTween.RotateTo(camera.gameObject, iTween.Hash("rotation", rotation,
				                                               "time", animationTime, "easetype", iTween.EaseType.easeInQuad,
				                                               "oncomplete", "HandleAnimationComplete"));

			}
		}
		
		void HandleAnimationComplete()
		{
			Pool.Observer.FireEvent(new CameraAnimationDoneEvent(CameraAnimationDoneEvent.CameraAnimationType.TutorialEnd));
		}
    }
}
