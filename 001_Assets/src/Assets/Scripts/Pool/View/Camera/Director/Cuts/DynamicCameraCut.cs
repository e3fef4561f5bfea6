/*
 * Moves the camera from wherever it is on the cut's first Update toward a fixed target position,
 * while aiming at a smoothed position of one ball. Every Update appends the ball's current
 * position to a sliding window, and the camera looks at the window's average plus ballOffset, so
 * fast motion is followed with some lag.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	internal class DynamicCameraCut : AbstractCameraCut
	{
		protected Vector3 cameraInitialPosition;
		protected Vector3 cameraTargetPosition;
		protected int ballId;
		protected Vector3 ballOffset;
		protected LinkedList<Vector3> lastBallPositions;
		protected int lastBallPositionsCount;
		protected bool initialPosSet;

		public DynamicCameraCut(int attractiveness, float time, float duration, float fadeInDuration, Vector3 cameraTargetPosition, int targetBallId, Vector3 ballOffset, float lazyness) : base(attractiveness, time, duration)
		{
			FadeInDuration = fadeInDuration;
			this.cameraTargetPosition = cameraTargetPosition;
			this.ballId = targetBallId;
			this.ballOffset = ballOffset;

			lastBallPositions = new LinkedList<Vector3>();
			// Window length in frames: lazyness seconds times the target frame rate, e.g. 1.0 × 60
			// gives 60 positions.
			lastBallPositionsCount = (int)(lazyness * Application.targetFrameRate);
		}

		public override void Update(Transform t, float ratio)
		{
			UpdateBallPosition();

			// The start point is captured once, on the first Update, so the fade begins from the
			// camera's pose at that moment.
			if (!initialPosSet)
			{
				initialPosSet = true;
				cameraInitialPosition = t.position;
			}

			// Reaches 1 once ratio × Duration equals FadeInDuration, treating ratio as the
			// fraction of the cut elapsed: Duration 2.25 and fade 0.25 finish at ratio ≈ 0.11.
			var fadeProgress = MathUtils.Clamp(Duration / FadeInDuration * ratio, 0.0f, 1.0f);
			t.position = Vector3.Lerp(cameraInitialPosition, cameraTargetPosition, fadeProgress);
			t.rotation = Quaternion.LookRotation((GetAveragedBallPosition() + ballOffset - t.position), Vector3.up);
		}

		protected Vector3 GetAveragedBallPosition()
		{
			if (lastBallPositions.Count == 0)
			{
				// An empty window falls back to the ball's live transform.
				return BallUtil.BallTransforms[ballId].position;
			}
			return lastBallPositions.Aggregate(Vector3.zero, (current, dir) => current + dir) / lastBallPositions.Count;
		}

		protected void UpdateBallPosition()
		{
			lastBallPositions.AddLast(BallUtil.BallTransforms[ballId].position);
			if (lastBallPositions.Count > lastBallPositionsCount)
			{
				// Drops the oldest position so the window never holds more than
				// lastBallPositionsCount entries.
				lastBallPositions.RemoveFirst();
			}
		}
	}
}
