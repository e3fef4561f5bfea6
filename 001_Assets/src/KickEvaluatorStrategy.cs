/*
 * Detects a kick: before its first ball contact, the cue ball reaches a cushion that IsOpposite
 * reports for the pocket. That contact is the pocketed ball, which then travels to its pocket
 * touching only neighbouring cushions. The first pocketed ball of the player's group that passes
 * returns ShotType.Kick.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class KickEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public KickEvaluatorStrategy()
        {
        }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        for (int i = 0; i < pocketedBalls.Count; i++)
            {
            int pocketedBallId = pocketedBalls[i].pocketedBallNum;
            int pocketedCollisions = GetBallCollisionCount(pocketedBallId);
            int cueCollisionsCount = GetBallCollisionCount(0);
            int pocketId = pocketedBalls[i].pocketNum;
            bool isKick = false;

            // The cue ball is skipped, and other groups are skipped unless the player's group is
            // None.
            if (pocketedBallId == 0)
                continue;

            if (BallUtil.GetBallTypeByNum(pocketedBallId) != shotData.playersBallType && shotData.playersBallType != BallTypes.None)
                continue;
		
            ShotEvaluatorCollisionData collision = GetBallCollision(pocketedBallId, 0);
            if (!IsCollisionWithCue(collision))
                continue;

            bool oppositeCushionHit = false;
            // The scan stops at the cue ball's first ball contact, and an earlier cushion hit sets
            // oppositeCushionHit only when IsOpposite accepts it for the pocket. Example: a
            // cushion opposite the pocket, then the pocketed ball, gives a kick; the pocketed ball
            // first, then a cushion, does not.
            for (int j = 0; j < cueCollisionsCount; j++)
                {
                ShotEvaluatorCollisionData collision2 = GetBallCollision(0, j);
                if (IsCollisionWithBalls(collision2))
                    {
                    if (IsCollisionWithBall(collision2, pocketedBallId) && oppositeCushionHit)
                        {
                        isKick = true;
                        }
                    break;
                    }
                else if (IsOpposite(pocketId, collision2.cushionNum))
                    {
                    oppositeCushionHit = true;
                    }

                }

            // Later collisions of the pocketed ball clear the result if any is with a ball or with
            // a cushion that IsNeighbour rejects for the pocket.
            if (pocketedCollisions >= 2)
                {
                for (int k = 1; k < pocketedCollisions; k++)
                    {
                    ShotEvaluatorCollisionData pocketedBallCollision = GetBallCollision(pocketedBallId, k);
                    if (IsCollisionWithBalls(pocketedBallCollision))
                        {
                        isKick = false;
                        }
                    else
                        {
                        if (!IsNeighbour(pocketId, pocketedBallCollision.cushionNum))
                            {
                            isKick = false;
                            }
                        }
                    }
                }

            if (isKick)
                {
                return ShotType.Kick;
                }
            }
        return ShotType.None;
        }

    }
