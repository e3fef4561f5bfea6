/*
 * Detects a kiss where the cue ball strikes the pocketed ball first and that ball then touches
 * another ball before reaching the pocket. It returns the same ShotType.Kiss as
 * KissEvaluatorStrategy, whose cue-first-contact test is the reverse of the one here, so for any
 * single pocketed ball at most one of the two matches.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class Kiss2EvaluatorStrategy : BaseEvaluatorStrategy
    {
    public Kiss2EvaluatorStrategy()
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
            bool isKiss2 = false;

            if (pocketedBallId == 0)
                continue;

            if (BallUtil.GetBallTypeByNum(pocketedBallId) != shotData.playersBallType && shotData.playersBallType != BallTypes.None)
                continue;

            // Both directions are checked: the pocketed ball's first collision involves the cue
            // ball, and the cue ball's first collision is with the pocketed ball.
            ShotEvaluatorCollisionData pocketedBallCollision1 = GetBallCollision(pocketedBallId, 0);
            if (!IsCollisionWithCue(pocketedBallCollision1))
                continue;

            ShotEvaluatorCollisionData cueBallCollision = GetBallCollision(0, 0);
            if (!IsCollisionWithBall(cueBallCollision, pocketedBallId))
                continue;

            if (pocketedCollisions < 2)
                continue;

            // The second collision must be with a ball other than the cue ball, so a cushion or a
            // repeat cue contact rules the shot out.
            ShotEvaluatorCollisionData pocketedBallCollision2 = GetBallCollision(pocketedBallId, 1);
            if (IsCollisionWithCue(pocketedBallCollision2))
                continue;

            if(IsCollisionWithCushion(pocketedBallCollision2))
                continue;

            isKiss2 = true;

            // From the third collision on, only cushions are checked; a cushion that IsNeighbour
            // rejects clears the flag, while further ball contacts are allowed.
            if (pocketedCollisions >= 3)
                {
                for (int k = 2; k < pocketedCollisions; k++)
                    {
                    ShotEvaluatorCollisionData pocketedBallCollision = GetBallCollision(pocketedBallId, k);
                    if (IsCollisionWithCushion(pocketedBallCollision))
                        {
                        if (!IsNeighbour(pocketId, pocketedBallCollision.cushionNum))
                            {
                            isKiss2 = false;
                            }
                        }
                    }
                }

            if (isKiss2)
                {
                return ShotType.Kiss;
                }
            }
        return ShotType.None;
        }

    }
