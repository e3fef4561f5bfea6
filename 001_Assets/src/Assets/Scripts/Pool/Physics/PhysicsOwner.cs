/*
 * Owns one physics world and one scene of ball actors, where actor index equals ball index and
 * actor 0 is the cue ball. Init builds both and starts the aim-line worker with a handler that
 * simulates this scene up to its first collision. ReInit and PlaceCueBall move actors later, and
 * Shoot runs a full simulation under a lock on this object. Destroy removes the scene. Conversions
 * between Unity floats and integer physics units use a fixed scale of 1000.
 */
using System;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.Client;
using Drarorel.Physics.Framework;
using Drarorel.Physics.Framework.Simulation;
using Drarorel.Physics.Framework.World;
using GPhysics.Abs.Actors;
using ShotData = Drarorel.Physics.Framework.ShotData;

namespace Assets.Scripts.Pool.Physics
{
	public class PhysicsOwner
	{
		protected bool inited;
		protected int ballsCount;
		/// <summary>
		/// The same rate is passed to full shots and to aim-line runs.
		/// </summary>
		protected int framesPerSecond = 50;
		private DPPEScene scene;
		private World world;

		#region Public properties

		public int FramesPerSecond
		{
			get
			{
				return framesPerSecond;
			}
		}

		public World Physics
		{
			get
			{
				return world;
			}
		}

		public int SceneId
		{
			get
			{
				// -1 before Init and after Destroy.
				if (scene == null)
				{
					return -1;
				}
				return scene.ID;
			}
		}

		#endregion

		/// <summary>
		/// With quit the aim-line worker loop ends; otherwise it is only woken.
		/// </summary>
		public void StopAimLine (bool quit = false)
		{
			AimLineJob.Stop(quit);
		}

		public void SimulateAimLine (ShotStartData shotData, Action<IFirstCollisionSimulationData> aimLineDone)
		{
			AimLineJob.Simulate(shotData, aimLineDone);
		}

		public DPPEScene Scene
		{
			get
			{
				return scene;
			}
		}

		#region Work with physics

		public int WorldScale ()
		{
			return 1000;
		}

		public void ReInit (Drarorel.Multiplayer.Simulation.Ball[] balls)
		{
			// Takes the same lock as Shoot, so repositioning cannot overlap a running shot
			// simulation.
			lock (this)
			{
				for (int b = 0; b < balls.Length; b++)
				{
					((DPPEActor)scene.FindActor(b)).Position = new Vector2Int(balls[b].Position.X, balls[b].Position.Y);
					// Potted balls become inactive actors; all other balls are set active.
					scene.FindActor(b).IsActive = !(balls[b].State == BallState.Potted);
				}
			}
		}

		public void Init (Drarorel.Multiplayer.Simulation.Ball[] balls)
		{
			Transformation2D[] transforms = new Transformation2D[balls.Length];
			for (int i = 0; i < balls.Length; i++)
			{
				// Positions come straight from the ball data; each ball gets a random starting
				// rotation.
				transforms[i] = new Transformation2D(balls[i].Position, GetRandomRotation());
			}

			// Active flags can be set only after this call has built the scene.
			Init(transforms);
			for (int i = 0; i < balls.Length; i++)
			{
				scene.FindActor(i).IsActive = !(balls[i].State == BallState.Potted);
			}
		}

		/// <summary>
		/// One actor per transform, in ball order, all on the table.
		/// </summary>
		public void Init (Transformation2D[] transforms)
		{
			// Re-initialising first removes the previous scene.
			if (inited)
			{
				Destroy();
			}

			ballsCount = transforms.Length;
			world = Drarorel.Physics.Client.Physics.CreateWorld(new WorldSettings(), new DPPEPhysicsSettings());
			// The lambda reads world and SceneId at call time, not at creation. An exception is
			// logged and yields null, which AimLineJob then discards.
			AimLineJob.Init((sd, sphereId) =>
			{
				IFirstCollisionSimulationData result = null;
				try
				{
					result = world.RunSimulationToFirstCollision(SceneId, framesPerSecond, sd);
				}
				catch (Exception ex)
				{
					Drarorel.Diagnostics.Logger.WriteError(ex, "PhysicsOwner.AimLineJob", "AimLineJob failed");
				}
				return result;
			});
			scene = Drarorel.Physics.Client.Physics.CreateScene(world, transforms, true) as DPPEScene;

			inited = true;
		}

		public Vector2i[] GetCurrentBallsPositions ()
		{
			Vector2i[] res = new Vector2i[ballsCount];
			for (int i = 0; i < ballsCount; i++)
			{
				res[i] = ((DPPEActor)scene.FindActor(i)).Position.ToVector2i();
			}
			return res;
		}

		public Quaternion[] GetCurrentBallsRotations ()
		{
			Quaternion[] res = new Quaternion[ballsCount];

			for (int i = 0; i < ballsCount; i++)
			{
				DPPEQuaternionInt rotationInt = ((DPPEActor)scene.FindActor(i)).Rotation;
				res[i] = new Quaternion(rotationInt.x, rotationInt.y, rotationInt.z, rotationInt.w);
			}
			return res;
		}

		public PhysicsState GetCurrentPhysicsState ()
		{
			Vector2i[] res = new Vector2i[ballsCount];
			bool[] activeRes = new bool[ballsCount];

			for (int i = 0; i < ballsCount; i++)
			{
				res[i] = ((DPPEActor)scene.FindActor(i)).Position.ToVector2i();
				// Stores the inverse of IsActive, so true marks an inactive ball.
				activeRes[i] = !((DPPEActor)scene.FindActor(i)).IsActive;
			}
			return new PhysicsState(res, activeRes);
		}

		public ShotData Shoot (ShotStartData ssd)
		{
			// Returns null before Init; the as-cast also yields null if the simulation returns
			// another result type.
			if (!inited)
			{
				return null;
			}

			Drarorel.Diagnostics.Logger.WriteDebug("PhysicsOwner Shoot", "Physics state before phx computation: " + GetCurrentPhysicsState());

			ShotData res;
			lock (this)
			{
				res = world.RunSimulation(scene.ID, FramesPerSecond, ssd) as ShotData;
			}

			Drarorel.Diagnostics.Logger.WriteDebug("PhysicsOwner Shoot", "Physics state after phx computation: " + GetCurrentPhysicsState());

			return res;
		}

		/// <summary>
		/// Moves only actor 0 and resets its rotation. Its active flag is unchanged, and nothing
		/// happens before Init.
		/// </summary>
		public void PlaceCueBall (Vector2i pos)
		{
			if (!inited)
			{
				return;
			}
			Transformation2D tr = new Transformation2D(pos, new Drarorel.Multiplayer.Maths.Quaternion());
			((DPPEActor)scene.FindActor(0)).Position = new Vector2Int(pos.X, pos.Y);
			((DPPEActor)scene.FindActor(0)).Rotation = new DPPEQuaternionInt(1000, 0, 0, 0);
		}

		public void ReturnBall (int i)
		{
			// Reactivates the actor only; its position stays wherever it was last set.
			scene.FindActor(i).IsActive = true;
		}

		public void Destroy ()
		{
			if (!inited)
			{
				return;
			}
			try
			{
				// Even this early return passes through finally, so inited is cleared.
				if (scene == null)
				{
					return;
				}
				world.SceneRemove(scene.ID);
				world = null;
				scene = null;
			}
			finally
			{
				inited = false;
			}
		}

		/// <summary>
		/// Returns 0 when there is no scene, when the actor is not a DPPEActor, or when its
		/// collider is not a circle.
		/// </summary>
		public float GetBallRadius (int ballId)
		{
			if (scene == null)
			{
				return 0f;
			}
			IActor actor = scene.GetActor(ballId);
			DPPEActor dppeActor = actor as DPPEActor;
			if (dppeActor == null)
			{
				return 0f;
			}
			var circleCollider = dppeActor.Collider as Drarorel.DPPE.colliders.DPPECircleCollider;
			if (circleCollider == null)
			{
				return 0f;
			}
			return circleCollider.Radius;
		}		

		public Vector2i GetPhxSpin (UnityEngine.Vector2 spin)
		{
			// Scales by 1000 and truncates toward zero: spin (0.5, -0.1234) gives (500, -123).
			return new Vector2i((int)(spin.x * this.WorldScale()), (int)(spin.y * this.WorldScale()));
		}

		public Vector2i GetPhxDirection (UnityEngine.Vector3 direction)
		{
			// Unity X/Z become physics X/Y: direction (0.6, 0, 0.8) gives (600, 800).
			return new Vector2i((int)(direction.x * this.WorldScale()), (int)(direction.z * this.WorldScale()));
		}

		public UnityEngine.Vector3 GetDirectionFromPhx (Vector2i phxDirection)
		{
			// Y goes back to Unity Z at height 0; precision lost to truncation on the way in is
			// not recovered.
			return new UnityEngine.Vector3((float)phxDirection.X / this.WorldScale(), 0f, (float)phxDirection.Y / this.WorldScale());
		}

		public UnityEngine.Vector2 GetSpinFromPhx (Vector2i phxSpin)
		{
			return new UnityEngine.Vector2((float)phxSpin.X / this.WorldScale(), (float)phxSpin.Y / this.WorldScale());
		}

		#endregion

		#region Private helpers

		private Quaternion GetRandomRotation ()
		{
			// Takes a random rotation from Unity and copies its components into the physics
			// quaternion type.
			UnityEngine.Quaternion r = UnityEngine.Random.rotation;
			return new Quaternion(r.x, r.y, r.z, r.w);
		}

		#endregion

	}
}
