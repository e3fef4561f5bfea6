namespace Drarorel.Physics.Framework
{
	/// <summary>
	/// A physics world: the table, its scenes and the simulations run on them.
	/// </summary>
	public interface IWorld
	{
	}
}
