/*
 * Relays the end of a camera tween: when the completion value is a non-zero Vector3, it logs it
 * and fires a CameraMoveToPointEvent so the camera pans to that point.
 */
using UnityEngine;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Camera;

namespace Assets.Scripts.Pool.View.Camera
{
	public class CameraRoomMovementFinishedMB : MonoBehaviorDrarorel
	{
		public CameraRoomMovementFinishedMB ()
		{
		}
		private void HandleCamAnimComplete(object v){
			if (null != v) {
				Vector3 target = (Vector3)v;
				if (target != Vector3.zero) {
					Debug.Log ("--------->>> XXXX " + target.ToString ());
					Pool.Observer.FireEvent<CameraMoveToPointEvent> (new CameraMoveToPointEvent (target));
				}
			}
		}
	}
}
