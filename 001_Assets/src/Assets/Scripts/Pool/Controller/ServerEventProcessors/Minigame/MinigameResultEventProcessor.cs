/*
 * Converts a minigame result from the server into a winning slot index, announces that slot to the
 * view, and then dispatches the matching prize as a MinigameClaimRewardCtrlEvent, which the cards
 * and wheel claim-reward processors pick up.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.WheelOfFortune;
using Assets.Scripts.Pool.Events.DailyChallange;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Minigame;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.DailyChallenges;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Client;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Minigame
{
	internal class MinigameResultEventProcessor : SingleEventProcessor<MinigameResultServerEvent>
	{
		private Drarorel.Multiplayer.Content.Minigame minigame;

		public MinigameResultEventProcessor(Drarorel.Multiplayer.Content.Minigame minigame)
		{
			this.minigame = minigame;
		}

		public override void ProcessEvent(MinigameResultServerEvent e)
		{
			int slot = e.Result.GetInt32("slot", 0);

			Pool.Observer.FireEvent<MinigameWinSlotAssignedEvent>(new MinigameWinSlotAssignedEvent(slot));

			// The slot index selects the prize from the minigame's slot list; for slot 2 the
			// claimed prize is minigame.Slots()[2]. The win-slot event is always fired before the
			// claim is dispatched.
			Pool.Controller.EventRouter.DispatchEvent(new MinigameClaimRewardCtrlEvent(minigame.Slots()[slot]));
		}
	}
}
