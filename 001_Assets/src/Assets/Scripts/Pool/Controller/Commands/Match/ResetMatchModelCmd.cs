/*
 * Clears all per-match state on Pool.Model (current and previous match, turn, opponent, last shot
 * and reward data) and sets the collectible ID to 0, which MatchEndCmd treats as none.
 */
namespace Assets.Scripts.Pool.Controller.Commands.Match
{
    public class ResetMatchModelCmd : AbstractCommand
    {
        public ResetMatchModelCmd()
        {

        }
        protected override void Execute()
        {
            Pool.Model.Match = null;
            Pool.Model.LastMatch = null;
            Pool.Model.LastWonCollectibleItemID = 0;
            Pool.Model.TurnModel = null;
            Pool.Model.Opponent = null;

            Pool.Model.LastShotResult = null;
            Pool.Model.LastWofData = null;
            Pool.Model.LastShotPlayer = null;
            Pool.Model.LastWonReward = null;
        }
    }
}
