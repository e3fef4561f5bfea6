/*
 * Builds the starting transforms for the physics model and passes them to Pool.Model.Physics.Init
 * in one call. Slot 0 holds the cue ball and slot i + 1 holds balls[i], so ballPositions must list
 * the cue ball first and have at least balls.Count + 1 entries.
 */
using System.Collections.Generic;
using UnityEngine;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;

namespace Assets.Scripts.Pool.Controller.Commands.Match
{
	public class InitPhysicsCmd : AbstractCommand
	{
		private List<GameObject> balls;
		private GameObject cueBall;
		private List<Vector2i> ballPositions;

		public InitPhysicsCmd (List<GameObject> balls, GameObject cueBall, List<Vector2i> ballPositions)
		{
			this.balls = balls;
			this.cueBall = cueBall;
			this.ballPositions = ballPositions;
		}

		/// <summary>
		/// Copies the four components one to one, converting between the two quaternion types.
		/// </summary>
		private Drarorel.Multiplayer.Maths.Quaternion GetQuaternion (UnityEngine.Quaternion q)
		{
			return new Drarorel.Multiplayer.Maths.Quaternion (q.x, q.y, q.z, q.w);
		}

		protected override void Execute ()
		{
			Transformation2D[] transformations = new Transformation2D[balls.Count + 1];
			transformations [0] = new Transformation2D (ballPositions [0], GetQuaternion (cueBall.transform.rotation));
			for (int i = 0; i < balls.Count; i++) {
				transformations [i + 1] = new Transformation2D (ballPositions [i + 1], GetQuaternion (balls [i].transform.rotation));
			}
			Pool.Model.Physics.Init (transformations);
		}
	}
}
