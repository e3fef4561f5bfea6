/*
 * Shows the prize carried by a MinigameClaimRewardCtrlEvent on the cards screen, for the claim
 * dispatched by MinigameResultEventProcessor.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.CardState;
using Assets.Scripts.Pool.Events.WheelOfFortune;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Minigame
{
	internal class CardsClaimRewardEventProcessor : SingleEventProcessor<MinigameClaimRewardCtrlEvent>
	{
		private CardsFsm cardsFsm;
		private CardsScreen screen;

		public CardsClaimRewardEventProcessor(CardsFsm cardsFsm, CardsScreen screen)
		{
			this.cardsFsm = cardsFsm;
			// The postpone condition is true in every cards state except ClaimingReward; the
			// lambda reads the FSM each time it is checked, not a state captured here.
			postponeCondition = (AbstractControllerEvent e) => cardsFsm.State != CardsState.ClaimingReward;

			this.screen = screen;
		}

        public override void ProcessEvent(MinigameClaimRewardCtrlEvent e)
        {
            screen.ShowCurrencyWon(e.Prize);
        }
    }
}
