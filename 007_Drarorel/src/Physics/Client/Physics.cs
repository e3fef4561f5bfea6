using Assets.Scripts.Pool.Physics;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Physics.DPPE;
using Drarorel.Physics.Framework;
using Drarorel.Physics.Framework.World;
using GPhysics.Abs.Scene;

namespace Drarorel.Physics.Client
{
	/// <summary>
	/// Creates the client's physics world and its table scenes.
	/// </summary>
	public static class Physics
	{
		/// <summary>
		/// Radius of every ball, in physics units.
		/// </summary>
		public const int BALL_RADIUS = 250;

		/// <summary>
		/// A DPPE world; its physics settings become the engine's settings.
		/// </summary>
		public static World CreateWorld(IWorldSettings worldSettings, IPhysicsSettings physicsSettings)
		{
			global::Drarorel.DPPE.DPPE.PHYSICS = physicsSettings;
			return new DPPEWorld(worldSettings, new DPPEWorldObjectsManager(worldSettings), physicsSettings);
		}

		/// <summary>
		/// Adds to the world a table scene with a ball at each transform (ball i is actor i), the
		/// world's pockets and cushions, and, if asked, a clone of it for previews.
		/// </summary>
		public static IScene CreateScene(World world, Transformation2D[] balls, bool withSimulationClone)
		{
			DPPEScene scene = CreateTable(world, balls);
			if (withSimulationClone)
			{
				scene.SimulationClone = CreateTable(world, balls);
			}
			if (world.SceneAdd(scene) < 0)
			{
				return null;
			}
			return scene;
		}

		private static DPPEScene CreateTable(World world, Transformation2D[] balls)
		{
			DPPEScene scene = (DPPEScene)world.CreateScene();

			for (int i = 0; i < balls.Length; i++)
			{
				DPPEActor ball = scene.CreateActor(new DPPECircleCollider(BALL_RADIUS));
				ball.Position = new Vector2Int(balls[i].Position);
				Multiplayer.Maths.Quaternion r = balls[i].Rotation;
				if (r != null)
				{
					// Float rotation is scaled by 1000 to ints: 0.5 becomes 500.
					ball.Rotation = new DPPEQuaternionInt((int)(r.W * 1000), (int)(r.X * 1000), (int)(r.Y * 1000), (int)(r.Z * 1000));
				}
			}

			TriggerBody[] triggers = world.GetTriggerData();
			for (int i = 0; i < triggers.Length; i++)
			{
				DPPEActor trigger = scene.CreateTrigger(new DPPECircleCollider(triggers[i].radius));
				trigger.Position = new Vector2Int(triggers[i].position);
			}

			StaticBody[] statics = world.GetStaticData();
			for (int i = 0; i < statics.Length; i++)
			{
				scene.CreateStaticActor(statics[i].groupID, new DPPELineCollider(new Vector2Int(statics[i].startPoint), new Vector2Int(statics[i].endPoint)));
			}

			return scene;
		}
	}
}
