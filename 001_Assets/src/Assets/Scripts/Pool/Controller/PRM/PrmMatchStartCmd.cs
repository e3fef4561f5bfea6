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
        /// When MATCH_START_PLAY is accepted, stores the match, picks PvP or PvE senders by whether
        /// the opponent is an AI, starts a new turn model, then confirms the start.
        /// </summary>
        protected override void Execute()
            {
            if (Pool.Service.Platform.RoomMsgStateManager.CheckMsg(RoomMsgType.MATCH_START_PLAY))
                {
                // Clear the disconnect flag from any previous match.
                MatchDisconnectCmd.WasCalled = false;
                Pool.Model.Match = match;
				if (!Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Opponent.UserID))
					{
                    Pool.Model.Owner.MsgSender = new PvPUserMsgSender();
                    Pool.Model.TurnModel = new MatchTurnModel();
					}
				else
					{
                    Pool.Model.Owner.MsgSender = new PvEUserMsgSender();
                    Pool.Model.TurnModel = new MatchTurnModel();
					}
				// The confirmation is sent only after the sender for this match is set up.
				Pool.Service.Platform.Context.User.MsgSender.SendMatchStartConfirm ();
				}
            OnCompleted(this);
            }
        }
    }
