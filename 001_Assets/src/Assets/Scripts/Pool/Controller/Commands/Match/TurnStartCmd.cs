/*
 * Sends the turn-start message when the local owner is on turn, or when the opponent is an AI, so
 * AI turns are also announced from this client.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.Commands.Match
{
    public class TurnStartCmd : AbstractCommand
    {
        public TurnStartCmd()
        {

        }

        protected override void Execute()
        {
            if (Pool.Model.Match.GetUserOnTurn().UserID == Pool.Model.Owner.UserID || Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Opponent.UserID))
            {
                Pool.Service.Platform.Context.User.MsgSender.SendTurnStart();
            }
            
        }
    }
}
