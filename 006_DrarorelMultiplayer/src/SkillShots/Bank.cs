/*
 * Reports a bank shot: from the second shot on, a pocketed non-cue ball that was the first ball
 * hit, of the player's played type (any type when that is None), and that touched a cushion
 * IsOpposite its pocket while never touching another non-cue ball. Ball-to-ball events where
 * either ID is 0 do not cancel the bank.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;

namespace Drarorel.Multiplayer.SkillShots
{
    public class Bank : ISkillShot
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

                if (player.PlayedBallType != BallTypes.None && ball.Type != player.PlayedBallType)
                {
                    continue;
                }

                if (match.FirstHitBallID != ball.ID)
                {
                    continue;
                }

                bool gotBank = false;
                // Event order does not matter: a qualifying cushion hit sets gotBank, but any
                // contact with another non-cue ball, before or after it, ends the scan with false.
                for (int j = 0; j < collisions.Length; j++)
                {
                    var evt = collisions[j];
                    if (evt.EventType == ShotEventType.BallCushionHit && evt.BallId == ball.ID)
                    {
                        // The cushion event's PairId is passed as the cushion number.
                        if (SkillShotEvaluator.IsOpposite(ball.PocketID, evt.PairId))
                        {
                            gotBank = true;
                        }
                    }
                    else if (evt.EventType == ShotEventType.BallHit && (evt.BallId == ball.ID || evt.PairId == ball.ID) && evt.BallId != 0 && evt.PairId != 0) //there is other ball hit
                    {
                        gotBank = false;
                        break;
                    }
                }

                if (gotBank)
                {
                    return true;
                }
            }


            return false;
        }
    }
}
