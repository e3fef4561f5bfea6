/*
 * Abstract physics world that holds the world settings, the physics settings and a
 * WorldObjectsManager, and forwards scene creation, lookup, adding and removing to that manager.
 * It also supplies fixed table geometry, eighteen wall segments in six groups and six circular
 * trigger zones, built as plain structs. Subclasses provide the simulation runs and the public
 * scene lookup. GetSceneSimulationClone expects the manager to keep a scene's clone under the
 * negated scene ID.
 */
using Assets.Scripts.Pool.Physics;
using GPhysics.Abs.Colliders;
using GPhysics.Abs.Scene;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Physics.Framework.Simulation;

namespace Drarorel.Physics.Framework.World
{
	public abstract class World : IWorld
	{
		public IWorldSettings WorldSettings
		{
			get
			{
				return this.worldSettings;
			}
		}

		public IPhysicsSettings PhysicsSettings
		{
			get
			{
				return this.physicsSettings;
			}
		}

		protected World(IWorldSettings worldSettings, WorldObjectsManager manager, IPhysicsSettings physicsSettings)
		{
			this.worldSettings = worldSettings;
			this.manager = manager;
			this.physicsSettings = physicsSettings;
		}

		public StaticBody[] GetStaticData()
		{
			// The layout is symmetric about both axes, and each run of three consecutive walls
			// shares a group ID. The gaps between groups, such as from (-220,4600) to (220,4600),
			// line up with the trigger positions from GetTriggerData.
			StaticBody[] walls = new StaticBody[18];
			walls[0] = this.CreateWall(-8050, 4800, -6780, 3756, 1);
			walls[1] = this.CreateWall(-6780, 3756, -620, 3756, 1);
			walls[2] = this.CreateWall(-620, 3756, -220, 4600, 1);
			walls[3] = this.CreateWall(220, 4600, 620, 3756, 2);
			walls[4] = this.CreateWall(620, 3756, 6780, 3756, 2);
			walls[5] = this.CreateWall(6780, 3756, 8050, 4800, 2);
			walls[6] = this.CreateWall(8570, 4250, 7507, 3010, 3);
			walls[7] = this.CreateWall(7507, 3010, 7507, -3010, 3);
			walls[8] = this.CreateWall(7507, -3010, 8570, -4250, 3);
			walls[9] = this.CreateWall(8050, -4800, 6780, -3756, 4);
			walls[10] = this.CreateWall(6780, -3756, 620, -3756, 4);
			walls[11] = this.CreateWall(620, -3756, 220, -4600, 4);
			walls[12] = this.CreateWall(-220, -4600, -620, -3756, 5);
			walls[13] = this.CreateWall(-620, -3756, -6780, -3756, 5);
			walls[14] = this.CreateWall(-6780, -3756, -8050, -4800, 5);
			walls[15] = this.CreateWall(-8570, -4250, -7507, -3010, 6);
			walls[16] = this.CreateWall(-7507, -3010, -7507, 3010, 6);
			walls[17] = this.CreateWall(-7507, 3010, -8570, 4250, 6);
			return walls;
		}

		protected StaticBody CreateWall(int p1x, int p1y, int p2x, int p2y, int groupdID)
		{
			// StaticBody starts from its default value, so any field not set here keeps its
			// default.
			StaticBody result = default(StaticBody);
			result.groupID = groupdID;
			result.startPoint = new Vector2i(p1x, p1y);
			result.endPoint = new Vector2i(p2x, p2y);
			return result;
		}

		public TriggerBody[] GetTriggerData()
		{
			TriggerBody[] triggers = new TriggerBody[6];
			// Six triggers of radius 515, mirrored in x and y; the count matches
			// WorldSettings.Triggers.
			triggers[0] = this.CreateTrigger(7900, -4150, 515);
			triggers[1] = this.CreateTrigger(0, -4496, 515);
			triggers[2] = this.CreateTrigger(-7900, -4150, 515);
			triggers[3] = this.CreateTrigger(-7900, 4150, 515);
			triggers[4] = this.CreateTrigger(0, 4496, 515);
			triggers[5] = this.CreateTrigger(7900, 4150, 515);
			return triggers;
		}

		protected TriggerBody CreateTrigger(int x, int y, int radius)
		{
			TriggerBody result = default(TriggerBody);
			result.position = new Vector2i(x, y);
			result.radius = radius;
			return result;
		}

		public int SceneAdd(IScene scene)
		{
			return this.manager.AddScene(scene);
		}

		public void SceneRemove(int sceneID)
		{
			this.manager.RemoveScene(sceneID);
		}

		public abstract ISimulationData RunSimulation(int sceneID, int framesPerSecond, ShotStartData shotData = null);

		public abstract IFirstCollisionSimulationData RunSimulationToFirstCollision(int sceneID, int framesPerSecond, ShotStartData shotData);

		protected IScene GetScene(int sceneID)
		{
			return this.manager.GetScene(sceneID);
		}

		protected IScene GetSceneSimulationClone(int sceneID)
		{
			IScene scene = this.manager.GetScene(sceneID);
			// The clone lives under the negated ID. If there is none, null is returned; otherwise
			// the result of UpdateSimulationClone, called on the clone with the live scene, is
			// returned.
			IScene clone = this.manager.GetScene(-sceneID);
			if (clone == null)
			{
				return null;
			}
			return clone.UpdateSimulationClone(scene);
		}

		public abstract IScene GetSceneByID(int sceneID);

		internal IScene CreateScene()
		{
			// The counts come from WorldSettings, so they agree with the 18 walls and 6 triggers
			// built above only while those settings return 18 and 6.
			return this.manager.CreateScene(this.WorldSettings.Actors, this.WorldSettings.Triggers, this.WorldSettings.Statics);
		}

		protected IWorldSettings worldSettings;

		protected IPhysicsSettings physicsSettings;

		protected WorldObjectsManager manager;
	}
}
