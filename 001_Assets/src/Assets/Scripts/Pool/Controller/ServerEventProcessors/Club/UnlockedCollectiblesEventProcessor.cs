/*
 * Moves the club menu to the UnlockedCollectibles state and publishes the newly unlocked
 * collectibles to observers.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Club
{
	class UnlockedCollectiblesEventProcessor : SingleEventProcessor<UnlockedCollectiblesCtrlEvent>
	{
		private readonly ClubFsm fsm;

		public UnlockedCollectiblesEventProcessor(ClubFsm fsm)
		{
			this.fsm = fsm;
			// Held back during an atomic club state or while the Challenge, UnlockedCues or
			// NewCueCase screens are up. The unlocked cues processor lists UnlockedCollectibles in
			// the same way, so each of the two waits for the other's screen.
			postponeCondition = @event =>
			{
				var state = fsm.State;
				return fsm.IsAtomicStateActive() 
					|| state == ClubMenuState.Challenge 
					|| state == ClubMenuState.UnlockedCues 
					|| state == ClubMenuState.NewCueCase;
			};
		}

		/// <summary>
		/// Same value as the unlocked cues processor and one above the daily challenge result
		/// processor.
		/// </summary>
		public override int Priority()
		{
			return 50;
		}
		
		public override void ProcessEvent(UnlockedCollectiblesCtrlEvent e)
		{
			fsm.ChangeState(ClubMenuState.UnlockedCollectibles);
			Pool.Observer.FireEvent(new UnlockedCollectiblesEvent(e.NewCollectibles));
		}
	}
}
