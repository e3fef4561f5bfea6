/*
 * Plays camera cuts announced by CameraCutChangedEvent on the match camera. Listening starts only
 * once the base controller's initial animation completes, and Disable removes the listener.
 */
using Assets.Scripts.Pool.Events.Camera;
using Drarorel.ClientSDK.Core.Tweener;
using UnityEngine;
using Assets.Scripts.Pool.View.Camera.Director;
using Assets.Scripts.Pool.View.Camera.Director.Cuts;

namespace Assets.Scripts.Pool.View.Camera
{

	public class MatchCameraController : BaseMatchCameraController
	{
		private MatchDirector director;
		private Tweener cutTween;
		private AbstractCameraCut cameraCut;

		public MatchCameraController()
		{
		}

		protected override void OnInit()
		{
			base.OnInit();
		}

		public override void Disable()
		{
			base.Disable();
			if (director != null)
			{
				director.Destroy();
			}

			Pool.Observer.RemoveListener<CameraCutChangedEvent>(HandleCameraCutChanged);
		}

		protected override void StopAllTweens()
		{
			base.StopAllTweens();

			if (cutTween != null)
			{
				Destroy(cutTween);
				cutTween = null;
			}
		}

		protected override void HandleInitialAnimationComplete()
		{
			base.HandleInitialAnimationComplete();

			Pool.Observer.AddListener<CameraCutChangedEvent>(HandleCameraCutChanged);
		}

		private void HandleCameraCutChanged(CameraCutChangedEvent e)
		{
			// Running tweens are stopped first, so a new cut replaces the previous one instead of
			// competing with it.
			StopAllTweens();

		    // The cut is driven by a progress value from 0 to 1, linear over its duration in
		    // milliseconds: a 1.5 second cut runs 1500 ms.
		    TweenerHelper.CustomUpdate(camera.gameObject, delegate(float f)
			{
				e.Cut.Update(camera.transform, f);
			}, 0f, 1f, (int) (e.Cut.Duration*1000), null, Easing.Linear);
		}
	}
}
