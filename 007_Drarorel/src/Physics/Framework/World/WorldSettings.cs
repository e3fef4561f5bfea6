/*
 * Fixed world capacities. Only SceneCapacity is virtual, so a subclass can change it but not the
 * actor, trigger or static counts.
 */
namespace Drarorel.Physics.Framework.World
{
	public class WorldSettings : IWorldSettings
	{
		public virtual int SceneCapacity
		{
			get
			{
				return 1000;
			}
		}

		public int Actors
		{
			get
			{
				return 16;
			}
		}

		public int Triggers
		{
			get
			{
				return 6;
			}
		}

		public int Statics
		{
			get
			{
				return 18;
			}
		}
	}
}
