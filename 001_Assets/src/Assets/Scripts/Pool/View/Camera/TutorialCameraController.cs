/*
 * Runs the tutorial intro shot. Start snaps the camera to the Intro1 preset and moves it to Intro2
 * over one second. After the same delay it calls OnCameraMovementFinished, if one is set.
 */
using System;
using Drarorel.ClientSDK.Core;
using Assets.Scripts.Utils;
using UnityEngine;
using Assets.Scripts.Pool.Events.Camera;

namespace Assets.Scripts.Pool.View.Camera
{
    public class TutorialCameraController : BaseCameraController
    {
	    private const float CAMERA_MOVEMENT_TIME = 1f;

		public Action OnCameraMovementFinished;

		public TutorialCameraController()
		{
            
		}
       
		public void Start()
		{
			var introPreset = cameraPresets["Intro1"];
			var cameraObject = camera.gameObject;
			cameraObject.transform.position = introPreset.Position;
			cameraObject.transform.rotation = Quaternion.Euler(introPreset.Rotation);
			MoveAndRotateCamera("Intro2", CAMERA_MOVEMENT_TIME);

			// The callback is timed by the same constant, not by the end of the move itself.
			DelayedActions.WaitFor(CAMERA_MOVEMENT_TIME, ()=> { if (OnCameraMovementFinished != null) OnCameraMovementFinished(); });
		}
    }
}
