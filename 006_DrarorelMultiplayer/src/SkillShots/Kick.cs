/*
 * Reports a kick: true only when a cushion was hit before any ball and the first ball hit, looked
 * up in match.Balls by its ID, ended Pocketed. A FirstHitBallID of 0 returns false before the
 * lookup.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;

namespace Drarorel.Multiplayer.SkillShots
{
    public class Kick : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            if (!match.IsCushionHitFirst || match.FirstHitBallID == 0) return false;

            var firstBall = match.Balls[match.FirstHitBallID];

            //If ball is sunk
            if (firstBall.State == BallState.Pocketed)
                return true;

            return false;
        }
    }
}
