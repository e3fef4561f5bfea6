/*
 * Reacts to a failed lobby join by first leaving the lobby. If the pre-match state machine is in
 * either PvP lobby state, it rejoins using the stage captured at construction. Otherwise it
 * dispatches lobby-left, raises a connection error dialog and dispatches lobby-left again.
 */
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Events;
using UnityEngine;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Common.Events.Exceptions;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.PreMatch
{
    class LobbyJoinFailedEventProcessor: SingleEventProcessor<LobbyJoinFailedServerEvent>
    {
        private PreMatchFsm prematchFsm;
		/// <summary>
		/// Stage used for the rejoin; it is fixed when the processor is built, not taken from the
		/// failure event.
		/// </summary>
		private Drarorel.Multiplayer.Game.Stage stage;

		public LobbyJoinFailedEventProcessor(PreMatchFsm prematchFsm, Drarorel.Multiplayer.Game.Stage stage)
        {
			this.prematchFsm = prematchFsm;
			this.stage = stage;
		}

        public override void ProcessEvent(LobbyJoinFailedServerEvent e)
        {
            Pool.Service.Platform.GameMsgProvider.LeaveLobby();  //fire and forget	
			
			// Both PvP lobby states, with or without exit allowed, lead to a rejoin.
			if(prematchFsm.State == PreMatchState.LobbyPvPEntered || prematchFsm.State == PreMatchState.LobbyPvPEnteredCanExit)
			{
				Pool.Service.Platform.GameMsgProvider.JoinLobby(stage, null, true);
			}
			else
			{
				Pool.Controller.EventRouter.DispatchEvent(new LobbyLeftCtrlEvent());
				// The error carries a dialog with a header localization key, no substitutions and
				// a single OK button.
				var platformException = new PlatformConnectionErrorException(new PoolMessageBoxArgs(
					Drarorel.SDK.UI.MessageBoxArgs.SeverityTypes.None,
					"PopUps/DialogPopUp/OpponentLeftLobby/Header",
					null, // messageKeySubstitutions
					new Drarorel.SDK.UI.MessageBoxArgs.Button(Pool.Loc.ButtonOk)));
				Pool.Observer.ThrowException(platformException);
				Pool.Controller.EventRouter.DispatchEvent(new LobbyLeftCtrlEvent());
			}
        }
    }
}
