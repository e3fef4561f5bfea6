using Drarorel.Multiplayer.Maths;

namespace Assets.Scripts.Pool.Physics
{
	/// <summary>
	/// A cushion wall segment of the table; walls of one cushion share a group ID.
	/// </summary>
	public struct StaticBody
	{
		public int groupID;
		public Vector2i startPoint;
		public Vector2i endPoint;
	}
}
