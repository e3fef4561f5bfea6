/*
 * Moves the club menu to the UnlockedCues state and publishes the newly unlocked cues to
 * observers.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Club
{
	class UnlockedCuesEventProcessor : SingleEventProcessor<UnlockedCuesCtrlEvent>
	{
		private readonly ClubFsm fsm;

		public UnlockedCuesEventProcessor(ClubFsm fsm)
		{
			this.fsm = fsm;
			// Held back during an atomic club state or while the Challenge, UnlockedCollectibles
			// or NewCueCase screens are up. The unlocked collectibles processor does the same with
			// UnlockedCues, so the two screens wait for each other.
			postponeCondition = @event =>
			{
				var state = fsm.State;
				return fsm.IsAtomicStateActive() 
					|| state == ClubMenuState.Challenge 
					|| state == ClubMenuState.UnlockedCollectibles
					|| state == ClubMenuState.NewCueCase;
			};
		}

		public override int Priority()
		{
			return 50;
		}
		
		public override void ProcessEvent(UnlockedCuesCtrlEvent e)
		{
			fsm.ChangeState(ClubMenuState.UnlockedCues);
			Pool.Observer.FireEvent(new UnlockedCuesEvent(e.NewCues));
		}
	}
}
