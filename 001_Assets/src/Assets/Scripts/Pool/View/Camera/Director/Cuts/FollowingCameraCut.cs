/*
 * Chase camera that sits CAMERA_DISTANCE behind the ball along its averaged moving direction and
 * CAMERA_UP_SHIFT above the aim point, aiming at the ball's averaged position raised 2 units.
 * Headings come from the oldest-to-newest span of the 3-second position window and are averaged in
 * a second window twice as long. That window is seeded with the initial direction, so the average
 * is defined before the ball has moved. Unlike the base, the target position is recomputed every
 * Update, so the camera keeps following after the fade.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.View.Camera.Director.Cuts
{
	internal class FollowingCameraCut : DynamicCameraCut
	{
		private const float CAMERA_DISTANCE = 15.0f;
		private const float CAMERA_UP_SHIFT = 1.0f;

		protected LinkedList<Vector3> lastDirections;
		private int lastDirectionCount;

		public FollowingCameraCut(int attractiveness, float time, float duration, float fadeInDuration, int targetBallId, Vector3 initialDirection) : base (attractiveness, time, duration, fadeInDuration, Vector3.zero, targetBallId, new Vector3(0.0f, 2.0f, 0.0f), 3.0f)
		{
			var direction = initialDirection.normalized;
			this.lastDirectionCount = this.lastBallPositionsCount * 2;
			this.lastDirections = new LinkedList<Vector3>();
			this.lastDirections.AddLast(direction);
		}


		public override void Update(Transform t, float ratio)
		{
			// Positions must be updated first: UpdateBallDirection reads the window's First and
			// Last.
			this.UpdateBallPosition();
			this.UpdateBallDirection();

			if (!this.initialPosSet)
			{
				this.initialPosSet = true;
				this.cameraInitialPosition = t.position;
			}

			var fadeRatio = this.Duration / this.FadeInDuration * ratio;
			var fadeProgress = MathUtils.Clamp(fadeRatio, 0.0f, 1.0f);
			var ballPosition = this.GetAveragedBallPosition() + this.ballOffset;
			var ballDirection = this.GetAverageBallMovingDirection();
			// Example: ball at origin moving along +X gives a target 15 units back on -X and 3
			// units up (offset 2 plus shift 1).
			var cameraTargetPosition = ballPosition + (-ballDirection * CAMERA_DISTANCE) + Vector3.up * CAMERA_UP_SHIFT;
			t.position = Vector3.Lerp(this.cameraInitialPosition, cameraTargetPosition, fadeProgress);
			t.rotation = Quaternion.LookRotation(ballPosition - t.position, Vector3.up);
		}

		protected Vector3 GetAverageBallMovingDirection()
		{
			// Average of unit vectors is not renormalised, so when headings disagree it shortens
			// and the camera comes closer than CAMERA_DISTANCE.
			return this.lastDirections.Aggregate(Vector3.zero, (current, dir) => current + dir) / this.lastDirections.Count;
		}

		protected void UpdateBallDirection()
		{
			// With one stored position the heading is zero and fails the magnitude test; the y ==
			// 0 test keeps only headings flat on the table.
			var heading = (this.lastBallPositions.Last.Value - this.lastBallPositions.First.Value).normalized;
			if (heading.magnitude > float.Epsilon && heading.y == 0)
			{
				this.lastDirections.AddLast(heading);
			}
			if (this.lastDirections.Count > this.lastDirectionCount)
			{
				this.lastDirections.RemoveFirst();
			}
		}
	}
}
