/*
 * Shows the prize of a MinigameClaimRewardCtrlEvent on the wheel of fortune screen; it handles the
 * same event type as the cards claim processor, each tied to its own FSM.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortune;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Assets.Scripts.Pool.View.Screen;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.WheelOfFortune
{
    internal class WofClaimRewardEventProcessor : SingleEventProcessor<MinigameClaimRewardCtrlEvent>
	{
		private WheelOfFortuneFsm wofFsm;
		private WheelOfFortuneScreen screen;

		public WofClaimRewardEventProcessor(WheelOfFortuneFsm wofFsm, WheelOfFortuneScreen screen)
		{
			this.wofFsm = wofFsm;
			// True in every wheel state except ClaimingReward.
			postponeCondition = (AbstractControllerEvent e) => wofFsm.State != WheelOfFortuneState.ClaimingReward;

			this.screen = screen;
		}

		public override void ProcessEvent(MinigameClaimRewardCtrlEvent e)
		{
            screen.ShowCurrencyWon(e.Prize);
		}
	}
}
