using Drarorel.Multiplayer.Maths;

namespace GPhysics.Abs.Area
{
	/// <summary>
	/// A region of the table.
	/// </summary>
	public interface IArea
	{
		bool IsContain(Vector2i point);
	}
}
