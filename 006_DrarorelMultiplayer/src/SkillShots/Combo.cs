/*
 * Reports a combination: from the second shot on, the first ball the cue ball (ID 0) touches must
 * be of the player's type and not the black, the first ball that ball then touches must also be of
 * the player's type, and that second ball must be pocketed. Balls are looked up in match.Balls by
 * ID, so IDs serve as array indices. The first ball itself need not be pocketed.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;

namespace Drarorel.Multiplayer.SkillShots
{
    // The game's global Ball component would hide the simulation ball here.
    using Ball = Drarorel.Multiplayer.Simulation.Ball;

    public class Combo : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            if (match.ShotCount <= 1) return false; //No activity first turn

            Ball firstBall = null;
            Ball secondBall = null;
            bool checkHit = false;

            EventData evt = null;
            //Get the first ball hit by the cue ball
            for (int i = 0; i < collisions.Length; i++)
            {
                evt = collisions[i];
                if (evt.EventType == ShotEventType.BallHit)
                {
                    if (evt.BallId == 0)
                    {
                        firstBall = match.Balls[evt.PairId];
                        break;
                    }
                    else if (evt.PairId == 0)
                    {
                        firstBall = match.Balls[evt.BallId];
                        break;
                    }
                }
            }

            if (firstBall != null)
            {
                // Only player types ordered above None start the second search; with no such type
                // secondBall stays null and the result is false.
                if (player.BallType > BallTypes.None)
                {
                    if (firstBall.Type != BallTypes.Black && firstBall.Type == player.BallType)
                    {
                        checkHit = true;
                    }
                }

                if (checkHit)
                {
                    evt = null;
                    // Takes the first ball-to-ball contact where firstBall is either side and the
                    // other side is not the cue; contacts between firstBall and the cue are passed
                    // over.
                    for (int i = 0; i < collisions.Length; i++)
                    {
                        evt = collisions[i];
                        if (evt.EventType == ShotEventType.BallHit)
                        {
                            if (evt.BallId == firstBall.ID)
                            {
                                if (evt.PairId != 0)
                                {
                                    secondBall = match.Balls[evt.PairId];
                                    break;
                                }
                            }
                            else if (evt.PairId == firstBall.ID)
                            {
                                if (evt.BallId != 0)
                                {
                                    secondBall = match.Balls[evt.BallId];
                                    break;
                                }
                            }
                        }
                    }
                }
                
                if (secondBall != null)
                {
                    // Example: player of type A, cue hits ball 3 of type A, ball 3 hits ball 5 of
                    // type A, and ball 5 ends Pocketed, giving true; if ball 5 is another type or
                    // not pocketed, false.
                    if (player.BallType != BallTypes.Black && secondBall.Type == player.BallType)
                    {
                        if (secondBall.State == BallState.Pocketed)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
    }
}
