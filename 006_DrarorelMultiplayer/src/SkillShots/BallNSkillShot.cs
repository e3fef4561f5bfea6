/*
 * Each class decides one pocketing-streak skill shot from the player's counters; only Ball8 also
 * reads the match, and none reads the collision list. Ball1 succeeds when at least one ball was
 * sunk and the in-row count is under 2, and Ball2 to Ball7 each succeed only on one exact in-row
 * count, so at most one of them holds for a given count. Ball8 counts only in nine-ball games.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Game;
namespace Drarorel.Multiplayer.SkillShots
{
    public class Ball1 : ISkillShot
    {
        /// <summary>
        /// Example: one ball sunk with PocketedBallsInRow at 1 succeeds; at 2 this fails and Ball2
        /// succeeds instead.
        /// </summary>
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 1 ball
            if (player.BallSunkCount >= 1 && player.PocketedBallsInRow < 2)
            {
                return true;
            }

            return false;
        }
    }

    public class Ball2 : ISkillShot
    {
        /// <summary>
        /// Equality, not at-least: a streak of 3 satisfies Ball3 only, not Ball2.
        /// </summary>
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 2 balls in a row
            if (player.PocketedBallsInRow == 2)
            {
                return true;
            }

            return false;
        }
    }

    public class Ball3 : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 3 balls in a row
            if (player.PocketedBallsInRow == 3)
            {
                return true;
            }

            return false;
        }
    }

    public class Ball4 : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 4 balls in a row
            if (player.PocketedBallsInRow == 4)
            {
                return true;
            }

            return false;
        }
    }

    public class Ball5 : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 5 balls in a row
            if (player.PocketedBallsInRow == 5)
            {
                return true;
            }

            return false;
        }
    }

    public class Ball6 : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 6 balls in a row
            if (player.PocketedBallsInRow == 6)
            {
                return true;
            }

            return false;
        }
    }

    public class Ball7 : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 7 balls in a row
            if (player.PocketedBallsInRow == 7)
            {
                return true;
            }

            return false;
        }
    }

    public class Ball8 : ISkillShot
    {
        /// <summary>
        /// In an eight-ball game eight in a row never gives Ball8; FramePerfect checks that case.
        /// </summary>
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            //Pocketed 8 balls in a row
            if (match.GameType == GameType.Pool9Ball && player.PocketedBallsInRow == 8)
            {
                return true;
            }

            return false;
        }
    }
}
