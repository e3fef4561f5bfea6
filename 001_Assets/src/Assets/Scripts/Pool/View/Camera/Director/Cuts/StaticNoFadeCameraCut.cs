/*
 * Puts the camera at a fixed position facing a fixed direction on every Update, with no
 * interpolation and ratio unused.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	internal class StaticNoFadeCameraCut : AbstractCameraCut
	{
		private Vector3 position;
		private Vector3 direction;

		public StaticNoFadeCameraCut(int attractiveness, float time, float duration, Vector3 position, Vector3 direction) : base(attractiveness, time, duration)
		{
			FadeInDuration = 0.0f;
			this.position = position;
			this.direction = direction;
		}

		public override void Update(Transform t, float ratio)
		{
			t.position = position;
			t.forward = direction;
		}
	}
}
