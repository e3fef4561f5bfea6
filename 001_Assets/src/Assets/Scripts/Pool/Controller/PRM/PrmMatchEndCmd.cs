/*
 * Writes the server's match-end result into the local model and decides whether MatchEndCmd is
 * queued now. Reward fields are copied first, then each reported player updates the winner and the
 * owner or opponent record.
 */
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Matches;
using Assets.Scripts.Pool.Events.Match;


namespace Assets.Scripts.Pool.Controller.PRM
    {
    public class PrmMatchEndCmd : AbstractContinuousCmd
        {
        MatchEnd matchEnd;

        public PrmMatchEndCmd(MatchEnd matchEnd, Identifier roomId): base(roomId)
            {
            this.matchEnd = matchEnd;
            }

        protected override void Execute()
            {

            // With no match in the model there is nothing to update, so the command fails instead
            // of completing.
            if(Pool.Model.Match == null)
                {
                OnFailed(this);
                return;
                }

            Pool.Model.LastWofData = matchEnd.WinWOF;
            // The amount becomes the collectible ID only for a COL win; a missing collectible or
            // any other currency gives 0.
            Pool.Model.LastWonCollectibleItemID = (short)(matchEnd.WinCollectible != null && matchEnd.WinCollectible.Win.Currency == CurrencyType.COL ? matchEnd.WinCollectible.Win.Amount : 0);
            Pool.Model.LastWonReward = new LastWonRewardModel(matchEnd);

            var disconnected = false;

            for (int i = 0; i < matchEnd.Players.Count; i++)
                {
                var player = matchEnd.Players[i];
                if (player.Status == MatchPlayerStatus.CONNECTED)
                    {
                    // With several CONNECTED players, the last one in the list ends up as Winner.
                    Pool.Model.Match.Winner = player;
                    }
                else if(player.Status == MatchPlayerStatus.DISCONNECTED || player.Status == MatchPlayerStatus.FAILED_TO_RECONNECT)
                    {
                    disconnected = true;
                    }
                SetPlayerStatus(player);
                }
			
			// With no disconnect and a shot animation still playing, MatchEndCmd is not queued
			// here and physics playback is left running.
			if (disconnected || !Pool.Model.IsShotAnimPlaying)
			{
				Pool.Observer.FireEvent<StopPhysxPlaybackEvent>(new StopPhysxPlaybackEvent());
				Pool.CmdQueue.Add(new MatchEndCmd());
			}
			
            OnCompleted(this);
            }

        /// <summary>
        /// Only the owner gets stars and score copied; the opponent gets just the status, and other
        /// user IDs are ignored.
        /// </summary>
        private void SetPlayerStatus(MatchPlayer player)
            {
            if (player.UserID == Pool.Model.Owner.UserID)
                {
                Pool.Model.Match.GetOwner().Status = player.Status;
                Pool.Model.Match.GetOwner().Stars = player.Stars;
                Pool.Model.Match.GetOwner().Score = player.Score;
                }
            else if(player.UserID == Pool.Model.Opponent.UserID)
                {
                Pool.Model.Match.GetOpponent().Status = player.Status;
                }

            }
        }
    }
