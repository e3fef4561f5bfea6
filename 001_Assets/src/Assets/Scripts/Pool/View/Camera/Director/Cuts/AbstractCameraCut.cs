/*
 * Base for a camera shot placed at Time seconds in the replay for Duration seconds, carrying an
 * Attractiveness score (Low 50, High 80, Maximal 1000 in the analyzers) and a fade-in length.
 * Subclasses move a camera Transform in Update.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	public abstract class AbstractCameraCut
	{
		public enum AttractivenessValues
		{
			Low = 50,
			High = 80,
			Maximal = 1000
		}

		public int Attractiveness { get; protected set; }
		public float Time { get; protected set; }
		public float Duration { get; protected set; }
		public float FadeInDuration { get; protected set; }

		public AbstractCameraCut(int attractiveness, float time, float duration)
		{
			Time = time;
			Duration = duration;
			Attractiveness = attractiveness;
		}

		public static bool AreOverlaping(AbstractCameraCut a, AbstractCameraCut b)
		{
			// Intervals are closed, so touching ends overlap: a at 1 s for 2 s and b at 3 s give
			// true.
			if (a.Time > b.Time + b.Duration || b.Time > a.Time + a.Duration)
			{
				return false;
			}

			return true;
		}

		public abstract void Update(Transform t, float ratio);

		public virtual void Destroy() {}
	}
}
