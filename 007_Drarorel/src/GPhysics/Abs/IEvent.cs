using GPhysics.Abs.Collisions;

namespace GPhysics.Abs.Events
{
	/// <summary>
	/// A record of a collision that happened in a step.
	/// </summary>
	public interface IEvent
	{
		ICollision Collision { get; set; }
	}
}
