/*
 * Skill-shot check that always returns false, so its ID 2 never wins among IDs 1 to 9.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;

namespace Drarorel.Multiplayer.SkillShots
{
    public class Swerve : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            return false;    
        }
    }
}
