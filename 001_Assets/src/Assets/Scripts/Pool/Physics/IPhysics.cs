/*
 * Defines the physics backend that DPPEMain implements. A scene is built from spheres, circular
 * triggers and static bodies, and an integer scene ID is returned. That ID is then passed to every
 * later call: reading or placing spheres, shooting, running the simulation into frames and events,
 * and sweep tests. BodyId and SweepHit describe a sweep-test hit.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;

namespace Assets.Scripts.Pool.Physics
{
	public struct BodyId
	{
		public enum ActorType
		{
			Invalid,
			Sphere,
			Trigger,
			Static
		}

		public int type;
		public int id;

		public override string ToString()
		{
			// Formats the value as a C# object-initializer expression naming PhxWrap.PhxActorId.
			return "new PhxWrap.PhxActorId() { type = " + type + ", id = " + id + " }";
		}
	}

	public struct SweepHit
	{
		public bool valid;
		public Vector2i position;
		public Vector2i normal;
		public BodyId bodyId;

		public override string ToString()
		{
			// Formats the hit as a C# object-initializer expression, embedding BodyId's own text.
			return "new PhxWrap.SweepHit() { valid = " + valid + ", position = " + position.ToString() + ", normal =" + normal.ToString() + ", ActorId = " + bodyId + " }";
		}
	}

	public interface IPhysics
	{
		void Destroy();

		int WorldScale();

		int SceneAdd(int sphereCount, Transformation2D[] staticDataTransforms, int staticDataCount, StaticBody[] staticData, int triggerDataCount, TriggerBody[] triggerData);

		void SceneRemove(int sceneId);

		Vector2i GetSpherePosition(int sceneId, int sphereId);

		void SetSphereParameters(int sceneId, int sphereId, Transformation2D transform, bool simulationEnabled);

		void Shoot(int sceneId, int sphereId, ShotStartData shotData);

		/// <summary>
		/// In DPPEMain, simData is flat and ordered actor by actor, and frameCounts gives each
		/// actor's share so the array can be split again.
		/// </summary>
		void Run(int sceneId, int framesPerSecond, out int[] frameCounts, out SimulationData[] simData, out EventData[] eventData);

		void SweepTest(int sceneId, Vector2i pos, Vector2i dir, int maxDist, out SweepHit sweepHit);
	}
}
