namespace GPhysics.Abs.Colliders
{
	/// <summary>
	/// The shape of an actor.
	/// </summary>
	public interface ICollider
	{
		ICollider Clone();
	}
}
