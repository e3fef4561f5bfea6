/*
 * Moves the camera from its pose on the first Update to a fixed position over the fade-in, aiming
 * at a fixed target point the whole time.
 */
using UnityEngine;

using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	internal class StaticCameraCut : AbstractCameraCut
	{
		private Vector3 initialPos;
		private Vector3 position;
		private Vector3 target;
		private bool initialPosSet;

		public StaticCameraCut(int attractiveness, float time, float duration, float fadeInDuration, Vector3 position, Vector3 target) : base(attractiveness, time, duration)
		{
			FadeInDuration = fadeInDuration;
			this.position = position;
			this.target = target;
		}

		public override void Update(Transform t, float ratio)
		{
			if (!initialPosSet)
			{
				initialPosSet = true;
				initialPos = t.position;
			}

			// Same fade rule as the dynamic cuts: full once ratio × Duration reaches
			// FadeInDuration.
			var fadeProgress = MathUtils.Clamp(Duration / FadeInDuration * ratio, 0.0f, 1.0f);

			t.position = Vector3.Lerp(initialPos, position, fadeProgress);
			t.rotation = Quaternion.LookRotation(target - t.position, Vector3.up);
		}
	}
}
