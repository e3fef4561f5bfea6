/*
 * Detects a swerve: the cue ball, struck with a spin angle of at least 30, and the pocketed ball
 * meet as each one's first collision. The pocketed ball then reaches the pocket touching only
 * cushions next to it. The first pocketed ball of the player's group that passes returns
 * ShotType.Swerve.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class SwerveEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public SwerveEvaluatorStrategy()
        {
        }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        for (int i = 0; i < pocketedBalls.Count; i++)
            {
            int pocketedBallId = pocketedBalls[i].pocketedBallNum;
            int pocketedCollisions = GetBallCollisionCount(pocketedBallId);
            int pocketId = pocketedBalls[i].pocketNum;
            bool isSwerve = false;

            if (pocketedBallId == 0)
                continue;

            if (BallUtil.GetBallTypeByNum(pocketedBallId) != shotData.playersBallType && shotData.playersBallType != BallTypes.None)
                continue;

            // Angles below 30 are skipped: 29.9 fails and 30 passes.
            if (shotData.spinAngle < 30f)
                continue;

            ShotEvaluatorCollisionData pocketedBallCollision = GetBallCollision(pocketedBallId, 0);
            if (!IsCollisionWithCue(pocketedBallCollision))
                continue;

            ShotEvaluatorCollisionData cueBallCollision = GetBallCollision(0, 0);
            if (!IsCollisionWithBall(cueBallCollision, pocketedBallId))
                continue;

            // The flag is set before the path check, so a pocketed ball whose only collision is
            // the cue contact counts as a swerve.
            isSwerve = true;

            // Any later collision with a ball, or with a cushion that IsNeighbour rejects, clears
            // the flag.
            if (pocketedCollisions >= 2)
                {
                for (int k = 1; k < pocketedCollisions; k++)
                    {
                    ShotEvaluatorCollisionData pocketedBallCollision2 = GetBallCollision(pocketedBallId, k);
                    if (IsCollisionWithBalls(pocketedBallCollision2))
                        {
                        isSwerve = false;
                        }
                    else
                        {
                        if (!IsNeighbour(pocketId, pocketedBallCollision2.cushionNum))
                            {
                            isSwerve = false;
                            }
                        }
                    }
                }

            if (isSwerve)
                {
                return ShotType.Swerve;
                }
            }

        return ShotType.None;
        }

    }
