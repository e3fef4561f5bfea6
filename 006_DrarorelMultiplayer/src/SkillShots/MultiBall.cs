/*
 * Two checks on the player's BallSunkCount: MultiBall succeeds on exactly two, MultiBall3 on more
 * than two, so they never both succeed. Both ignore the match and the collision list.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;

namespace Drarorel.Multiplayer.SkillShots
{
    public class MultiBall : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 2 ball only
            if (player.BallSunkCount == 2)
            {
                return true;
            }

            return false;
        }
    }

    public class MultiBall3 : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed more than 2 balls
            if (player.BallSunkCount > 2)
            {
                return true;
            }

            return false;
        }
    }
}
