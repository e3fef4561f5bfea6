using System.Collections.Generic;
using Drarorel.Multiplayer.Maths;
using Drarorel.Physics.Framework.Simulation;
using GPhysics.Abs.Events;

namespace Drarorel.Physics.Framework.Impl
{
	/// <summary>
	/// The cue ball's path up to its first collision, one position per step, and that collision.
	/// </summary>
	public class ShotSimulationData : IFirstCollisionSimulationData
	{
		public List<Vector2i> positions;

		public IEvent collisionEvent;

		public ShotSimulationData()
		{
			positions = new List<Vector2i>();
		}
	}
}
