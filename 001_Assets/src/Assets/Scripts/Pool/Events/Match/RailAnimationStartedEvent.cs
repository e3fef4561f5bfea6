/*
 * Event that names a rail, Left (0) or Right (1), together with an int position on that rail.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Match
{
	class RailAnimationStartedEvent : AbstractEvent 
	{ 
		public Rail rail;
		public int railPosition;
		public RailAnimationStartedEvent(Rail rail, int railPosition)
		{
			this.rail = rail;
			this.railPosition = railPosition;
		}

		public enum Rail
		{
			Left = 0,
			Right,
		}
	}
}
