/*
 * On a leave-lobby request, logs a cancel action with the opponent type and the milliseconds spent
 * since lobby entry, asks the platform to leave the lobby, then dispatches a lobby-left controller
 * event.
 */
using System;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.Defs;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.PreMatch
{
    class LeaveLobbyRequestEventProcessor: SingleEventProcessor<LeaveLobbyRequestCtrlEvent>
    {
        public override void ProcessEvent(LeaveLobbyRequestCtrlEvent e)
		{
			// Elapsed time is measured from EnterMatchLobby, set when the opponent search began.
			PoolAnalytics.LogGameAction("delay-start-cancel", "match",
				Pool.Model.MatchAnaliticsData.OpponentType.ToString().ToLower(), null,
				(long)(DateTime.Now - Pool.Model.MatchAnaliticsData.EnterMatchLobby).TotalMilliseconds, 0L, null, null, null, 0);

			Pool.Service.Platform.GameMsgProvider.LeaveLobby();

            Pool.Controller.EventRouter.DispatchEvent(new LobbyLeftCtrlEvent());
        }
    }
}
