using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Physics
{
	/// <summary>
	/// A pocket of the table: a circle that takes in the balls that touch it.
	/// </summary>
	public struct TriggerBody
	{
		public Vector2i position;
		public int radius;
	}
}
