/*
 * Axis-aligned rectangle containment test; the constructor takes its bounds in the order maxY,
 * minY, maxX, minX.
 */
using GPhysics.Abs.Area;
using Drarorel.Multiplayer.Maths;

public class RectangleArea : IArea
{
	public RectangleArea(int maxY, int minY, int maxX, int minX)
	{
		this.minX = minX;
		this.maxX = maxX;
		this.maxY = maxY;
		this.minY = minY;
	}

	public bool IsContain(Vector2i point)
	{
		// The comparisons are strict, so the edges are excluded: with bounds 0 to 10 on both axes,
		// (5,5) is inside but (10,5) is not.
		return point.X > this.minX && point.X < this.maxX && point.Y < this.maxY && point.Y > this.minY;
	}

	private int minX;

	private int maxX;

	private int maxY;

	private int minY;
}
