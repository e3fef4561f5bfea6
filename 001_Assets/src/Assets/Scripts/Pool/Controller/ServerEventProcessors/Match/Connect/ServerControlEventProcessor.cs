/*
 * Handles the server-control room event in two contexts. Before a match, a non-friend match sends
 * the player back to the stage lobby and cancels the match. A friend match instead raises a
 * connection-error dialog whose OK button picks the next pre-match state. After a match, the event
 * is treated as a refused rematch and the after-match FSM returns to Waiting.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Platform.Room;
using Drarorel.Multiplayer.Game;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match.Connect
{
    internal abstract class BaseServerControlEventProcessor : AbstractRoomEventProcessor<ServerControlServerEvent>
    {
        protected BaseServerControlEventProcessor()
        {
        }
    }

    internal class PreMatchServerControlEventProcessor : BaseServerControlEventProcessor
    {
        private readonly PreMatchFsm preMatchFsm;
        private readonly Func<bool> IsOpponentChoosingPossible;
        private readonly Stage stage;

        public PreMatchServerControlEventProcessor(PreMatchFsm preMatchFsm, Stage stage, Func<bool> isOpponentChoosingPossible)
        {
            this.preMatchFsm = preMatchFsm;
            this.IsOpponentChoosingPossible = isOpponentChoosingPossible;
            this.stage = stage;
        }

        protected override void ProcessRoomEvent(ServerControlServerEvent e)
        {
            // Any matchType other than "friend" takes this branch.
            if (e.Data.Data.GetString("matchType") != "friend")
            {
                // Rejoins the lobby for the stage given at construction, then moves the FSM to
                // LobbyPvPEnteredCanExit with the MatchCanceled impulse.
                Pool.Service.Platform.GameMsgProvider.JoinLobby(stage, null, true);
                preMatchFsm.ChangeState(PreMatchState.LobbyPvPEnteredCanExit, PreMatchImpulse.MatchCanceled);
            }
            else
            {
                // The opponent-left message goes out as a thrown PlatformConnectionErrorException
                // carrying an info message box; the FSM stays put until the OK button runs
                // OnDialogRead.
                var exception = new Common.Events.Exceptions.PlatformConnectionErrorException(new PoolMessageBoxArgs(
                    Drarorel.SDK.UI.MessageBoxArgs.SeverityTypes.Info,
                    "PopUps/DialogPopUp/OpponentLeftLobby/Header",
                    null,
                    new Drarorel.SDK.UI.MessageBoxArgs.Button(Pool.Loc.ButtonOk, () => OnDialogRead()),
                    false));
                Pool.Observer.ThrowException(exception);
            }
        }

        protected void OnDialogRead()
        {
            // The caller-supplied predicate decides: true leads to OpponentChoosing and false to
            // LeftClouds, both with the LobbyLeftEvent impulse.
            if (IsOpponentChoosingPossible.Invoke())
            {
                this.preMatchFsm.ChangeState(PreMatchState.OpponentChoosing, PreMatchImpulse.LobbyLeftEvent);
            }
            else
            {
                this.preMatchFsm.ChangeState(PreMatchState.LeftClouds, PreMatchImpulse.LobbyLeftEvent);
            }
        }
    }

    internal class AfterMatchServerControlEventProcessor : BaseServerControlEventProcessor
    {
        private readonly AfterMatchFsm fsm;

        public AfterMatchServerControlEventProcessor(AfterMatchFsm fsm)
        {
            this.fsm = fsm;
        }

        protected override void ProcessRoomEvent(ServerControlServerEvent e)
        {
            // Listeners learn the rematch was refused before the FSM changes to Waiting.
            Pool.Observer.FireEvent(
                new Events.AfterMatch.RematchStatusChangedEvent(Events.AfterMatch.RematchStatusChangedEvent.RematchStatus.Refused)
            );
            this.fsm.ChangeState(AppFsm.AfterMatchState.AfterMatchState.Waiting);
        }
    }
}
