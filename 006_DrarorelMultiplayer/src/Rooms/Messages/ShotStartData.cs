/*
 * Describes how one shot is struck: an integer force, a spin strength with x and y offsets, and an
 * integer direction vector. The five values are written and read under matching keys and in the
 * same order. The constructor leaves the integers at zero and the direction at its default.
 */
using System;
using Drarorel.Multiplayer.Maths;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Rooms.Messages
{
	[Serializable]
	public class ShotStartData : Serializable
	{
		private int forcePower;
		private int spinPower;
		private int spinX;
		private int spinY;
		private Vector2i direction;
	
		public ShotStartData ()
		{
		}
		
		public int ForcePower {
			get { return forcePower; }
			set { this.forcePower = value; }
		}
		            
		public int SpinPower {
			get { return spinPower; }
			set { this.spinPower = value; }
		}
		            
		public int SpinX {
			get { return spinX; }
			set { this.spinX = value; }
		}
		            
		public int SpinY {
			get { return spinY; }
			set { this.spinY = value; }
		}

		public Vector2i Direction {
			get { return direction; }
			set { this.direction = value; }
		}
		
		/// <summary>
		/// This read order and these keys stay in step with Serialize below.
		/// </summary>
		public override void Deserialize (Parser parser)
		{
			forcePower	= parser.ReadInt32 ("forcePower");
			spinPower	= parser.ReadInt32 ("spinPower");
			spinX		= parser.ReadInt32 ("spinX");
			spinY		= parser.ReadInt32 ("spinY");
			direction	= parser.Read<Vector2i> ("direction");
		}
		
		public override void Serialize (Builder builder)
		{
			builder.Write ("forcePower", forcePower);
			builder.Write ("spinPower", spinPower);
			builder.Write ("spinX", spinX);
			builder.Write ("spinY", spinY);
			builder.Write ("direction", direction);
		}
	}
}
