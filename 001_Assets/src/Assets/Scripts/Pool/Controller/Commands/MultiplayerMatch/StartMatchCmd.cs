/*
 * Starts joining a multiplayer match on a given stage. It fires MatchStartingEvent, queues a
 * ResetMatchModelCmd and asks the game message provider to join the stage's lobby.
 */
using Drarorel.Multiplayer.Game;

namespace Assets.Scripts.Pool.Controller.Commands.MultiplayerMatch
{
    public class StartMatchCmd : AbstractCommand
    {
        Stage stage;

        /// <summary>
        /// The bet is the stage's entry fee amount; it stays 0 when the stage ID is unknown.
        /// </summary>
        public StartMatchCmd(short stageID)
        {
            stage = Pool.Defs.Stages.GetItemById(stageID);
            if (stage != null)
            {
                MatchBet = stage.EntryFee.Amount;
            }
        }
        private long MatchBet;

        protected override void Execute()
        {
            Pool.Observer.FireEvent(new MatchStartingEvent(stage.ID));
            Pool.CmdQueue.Add(new Commands.Match.ResetMatchModelCmd());
            Pool.Service.Platform.GameMsgProvider.JoinLobby(stage);
        }

        /// <summary>
        /// Later checks overwrite earlier ones, so the result is non-null when a match already
        /// exists, when the stage is missing, or when the entry fee can't be spent.
        /// </summary>
        protected override ExceptionEventBase CheckConditions()
        {
            ExceptionEventBase error = null;
            if (Pool.Model.Match != null)
            {
                error = new ExceptionEventBase();
            }
            if (stage != null)
            {
                var errors = Pool.Controller.Resources.CanSpendCurrency(stage.EntryFee.Currency, MatchBet);
                if (errors != null)
                {
                    error = errors;
                }
            }
            if (stage == null)
            {
                error = new ExceptionEventBase();
            }
            return error;
        }
    }
}
