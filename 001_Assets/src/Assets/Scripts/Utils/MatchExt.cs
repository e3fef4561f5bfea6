/*
 * Extension methods that read a match from the local owner's point of view. They cover whose turn
 * it is, which player is the owner or the opponent, who a ball belongs to, and whether this is the
 * break or the black is down. OnTurn and OnWait are indices into Players, and swapping them passes
 * the turn. The owner is found by comparing user IDs with the global model.
 */
using System.Linq;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Physics;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Utils
{
    public static class MatchExt
    {
        public static void SwitchPlayerOnTurn(this Match match)
        {
            // Swaps the two indices; calling this twice restores the original turn.
            var onTurn = match.OnTurn;
            match.OnTurn = match.OnWait;
            match.OnWait = onTurn;
        }

        public static bool IsOwnerTurn(this Match match)
        {
            return match.Players[match.OnTurn].UserID == Pool.Pool.Model.Owner.UserID;
        }

        public static MatchPlayer GetOwner(this Match match)
        {
            return match.GetPlayerByID(Pool.Pool.Model.Owner.UserID);
        }

        public static MatchPlayer GetOpponent(this Match match)
        {
            // First throws if every player has the owner's ID. With more than two players it
            // returns the first non-owner.
            return match.Players.First(x => x.UserID != Pool.Pool.Model.Owner.UserID);
        }

        public static Stage GetStage(this Match match)
        {
            return Pool.Pool.Defs.Stages.GetItemById(match.GetOwner().StageID);
        }

        public static MatchPlayer GetUserOnTurn(this Match match)
        {
            return match.Players[match.OnTurn];
        }

        public static MatchPlayer GetUserOnWait(this Match match)
        {
            return match.Players[match.OnWait];
        }

        public static MatchPlayer GetOtherPlayer(this Match match, MatchPlayer player)
        {
            return match.Players.First(x => x.UserID != player.UserID);
        }

        public static MatchPlayer GetBallOwner(this Match match, int ballNum, MatchPlayer lastPlayer)
        {
            var ballType = BallUtil.GetBallTypeByID(ballNum);
            var owner = match.GetOwner();
            var opponent = match.GetOpponent();

            // Cue and black balls belong to no group, so the player who last shot is credited. A
            // ball whose group neither player holds yet also falls back to lastPlayer.
            if (ballType == BallTypes.Cue || ballType == BallTypes.Black)
                return lastPlayer;

            if (owner.BallType == ballType)
                return owner;

            if (opponent.BallType == ballType)
                return opponent;

            return lastPlayer;
        }

        public static bool IsOwnerWinner(this Match match)
        {
            // A null Winner counts as not won.
            return match.Winner != null && match.Winner.UserID == match.GetOwner().UserID;
        }

        public static bool IsBreakShot(this Match match)
        {
            // No shot taken yet means the next shot is the break.
            return match.ShotCount == 0;
        }

        public static bool IsBlackBallPocketed(this Match match)
        {
            foreach (var ball in match.Balls)
            {
                if (ball.Type == BallTypes.Black && ball.State == BallState.Pocketed)
                    return true;
            }

            return false;
        }

        public static PhysicsState GetPhysicsState(this Match match)
        {
            // Both arrays use the same indexing as match.Balls, so ball i's pocketed flag and
            // position sit at index i in the PhysicsState.
            var pocketed = new bool[match.Balls.Length];
            var positions = new Vector2i[match.Balls.Length];

            for (var i = 0; i < match.Balls.Length; ++i)
            {
                pocketed[i] = match.Balls[i].State == BallState.Pocketed;
                positions[i] = match.Balls[i].Position;
            }

            return new PhysicsState(positions, pocketed);
        }
        
        public static bool IsOpponentBot(this Match match)
        {
            var opponent = match.GetOpponent();
            // Whether the opponent is a bot is decided from its user ID alone.
            return Drarorel.Multiplayer.Users.AIPlayer.IsAI(opponent.UserID);
        }
    }
}
