/*
 * Switches the club menu to the RateMyApp state when the event arrives. The event is held back
 * while the club menu is in any state other than None or StageSelectionPvP, so the screen opens
 * only from those two states.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Club;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Club
{
	sealed class ShowRateMyAppEventProcessor : SingleEventProcessor<ShowRateMyAppCtrlEvent>
	{
		private readonly ClubFsm fsm;

		public ShowRateMyAppEventProcessor(ClubFsm fsm)
		{
			this.fsm = fsm;
			postponeCondition = @event =>
			{
				var state = fsm.State;
				return state != ClubMenuState.None && state != ClubMenuState.StageSelectionPvP;
			};
		}

		public override void ProcessEvent(ShowRateMyAppCtrlEvent e)
		{
			fsm.ChangeState(ClubMenuState.RateMyApp);
		}
	}
}
