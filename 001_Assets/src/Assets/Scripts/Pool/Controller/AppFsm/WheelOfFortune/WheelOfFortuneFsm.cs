/*
 * Tracks wheel-of-fortune view states with an empty transition table and doCheckStateTransition
 * cleared, so states are set directly.
 */
using Drarorel.Framework;

namespace Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortune
{
	public class WheelOfFortuneFsm : SubFsm<WheelOfFortuneState, WheelOfFortuneStateImpulse>
	{
		public WheelOfFortuneFsm (WheelOfFortuneState initialState) : base (initialState) 
		{
			doCheckStateTransition = false;
		}

		protected override void DefineTransitions ()
		{
			
		}
	}
}
