/*
 * Reports a perfect frame: in eight-ball when the in-row count is exactly 8, in nine-ball when the
 * player has Won and either sank 9 in a row or it is the match's first shot. On success it resets
 * PocketedBallsInRow to 0, changing player state as well as answering.
 */
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;

namespace Drarorel.Multiplayer.SkillShots
{
    public class FramePerfect : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 8 balls in a row
            if (match.GameType == GameType.EightBall && player.PocketedBallsInRow == 8)
            {
                player.PocketedBallsInRow = 0;
                return true;
            }

            if (match.GameType == GameType.Pool9Ball && player.Status == MatchPlayerStatus.Won &&
                (player.PocketedBallsInRow == 9 || match.ShotCount == 1))
            {
                player.PocketedBallsInRow = 0;
                return true;
            }

                return false;
        }
    }
}
