using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Messages;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Pool.Model;

namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmMatchStartCmd : AbstractContinuousCmd
        {
        private Match match;

        public PrmMatchStartCmd(Match match, Identifier roomId) : base(roomId)
            {
            this.match = match;
            }

        /// <summary>
        /// When MATCH_START_PLAY is accepted, stores the match, picks PvP or PvE senders and turn
        /// model by whether the opponent is an AI, then confirms the start.
        /// </summary>
        protected override void Execute()
            {
            if (RoomMsgStateManager.CheckMsg(RoomMsgType.MATCH_START_PLAY))
                {
                // Clear the disconnect flag from any previous match.
                MatchDisconnectCmd.WasCalled = false;
                Model.Match = match;
				if (!Drarorel.Multiplayer.Users.AIPlayer.IsAI(Model.Opponent.UserID))
					{
                    Model.Owner.MsgSender = new PvPUserMsgSender();
                    Model.TurnModel = new PvpMatchTurnModel();
					}
				else
					{
                    Model.Owner.MsgSender = new PvEUserMsgSender();
                    Model.TurnModel = new PveMatchTurnModel();
					}
				// The confirmation is sent only after the sender for this match is set up.
				Context.User.MsgSender.SendMatchStartConfirm ();
				}
            OnCompleted(this);
            }
        }
    }
