/*
 * Reports a kiss: from the second shot on, a pocketed non-cue ball that was not the first ball
 * hit, of the player's type (any when the type is None), which touched the cue ball and no other
 * non-cue ball, and whose only cushions were neighbours of its pocket per IsNeighbour.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;

namespace Drarorel.Multiplayer.SkillShots
{
    // The game's global Ball component would hide the simulation ball here.
    using Ball = Drarorel.Multiplayer.Simulation.Ball;

    public class Kiss : ISkillShot
    {
        public bool EvaluateShot(Match match, MatchPlayer player, EventData[] collisions)
        {
            if (match.ShotCount <= 1) return false; //No activity first turn

            for (int i = 0; i < match.TurnPocketedBalls.Count; i++)
            {
                var ball = match.TurnPocketedBalls[i];

                if (ball.Type == BallTypes.Cue)
                {
                    continue;
                }

                // When the player has a type, balls of any other type are skipped; with None every
                // non-cue ball is checked.
                if (player.BallType != BallTypes.None && ball.Type != player.BallType)
                {
                    if (player.BallType != BallTypes.None)
                        continue;
                }

                //first ball hit is different than pocket ball
                if (match.FirstHitBallID == ball.ID)
                {
                    continue;
                }

                bool gotKiss = false;
                // Only events involving this ball count. A cue contact sets gotKiss, but a
                // non-neighbour cushion or any contact with another non-cue ball ends the scan
                // with false wherever it falls; for example, a cue hit followed by a cushion not
                // next to its pocket gives false.
                for (int j = 0; j < collisions.Length; j++)
                {
                    var evt = collisions[j];
                    if (evt.BallId == ball.ID || evt.PairId == ball.ID)
                    {
                        if (evt.EventType == ShotEventType.BallCushionHit)
                        {
                            if (!SkillShotEvaluator.IsNeighbour(ball.PocketID, evt.PairId))
                            {
                                gotKiss = false;
                                break;
                            }
                        }
                        else if (evt.EventType == ShotEventType.BallHit && (evt.BallId == 0 || evt.PairId == 0)) //Ball hit cue ball
                        {
                            gotKiss = true;
                        }
                        else if (evt.EventType == ShotEventType.BallHit && evt.BallId != 0 && evt.PairId != 0) //there is other ball hit
                        {
                            gotKiss = false;
                            break;
                        }
                    }
                }

                if (gotKiss)
                {
                    return true;
                }
            }


            return false;
        }
    }
}
