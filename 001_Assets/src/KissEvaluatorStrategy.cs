/*
 * Detects a kiss where the cue ball first strikes some other ball and only then reaches the
 * pocketed ball, which goes in touching only cushions next to the pocket. The first pocketed ball
 * of the player's group that passes returns ShotType.Kiss.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class KissEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public KissEvaluatorStrategy()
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
            bool isKiss = false;

            if (pocketedBallId == 0)
                continue;

            if (BallUtil.GetBallTypeByNum(pocketedBallId) != shotData.playersBallType && shotData.playersBallType != BallTypes.None)
                continue;

            // The pocketed ball's first collision must involve the cue ball, so no other ball can
            // have moved it first.
            ShotEvaluatorCollisionData pocketedBallCollision = GetBallCollision(pocketedBallId, 0);
            if (!IsCollisionWithCue(pocketedBallCollision))
                continue;

            // A first cue contact with a cushion, or directly with the pocketed ball, rules out
            // this kiss.
            ShotEvaluatorCollisionData cueBallCollision = GetBallCollision(0, 0);
            if (!IsCollisionWithBalls(cueBallCollision) || IsCollisionWithBall(cueBallCollision, pocketedBallId))
                continue;

            if (cueCollisionsCount < 2)
                continue;

            // In the cue ball's later collisions, a cushion that IsNeighbour rejects ends the
            // search, contacts with other balls are passed over, and reaching the pocketed ball
            // marks the kiss. Example: cue list [ball 2, cushion next to the pocket, pocketed
            // ball] marks it at j = 2.
            for (int j = 1; j < cueCollisionsCount; j++)
                {
                ShotEvaluatorCollisionData cueBallCollision2 = GetBallCollision(0, j);
                if (IsCollisionWithCushion(cueBallCollision2))
                    {
                    if (!IsNeighbour(pocketId, cueBallCollision2.cushionNum))
                        {
                        break;
                        }
                    }
                else
                    {
                    if (IsCollisionWithBall(cueBallCollision2, pocketedBallId))
                        {
                        isKiss = true;
                        break;
                        }
                    }
                }

            // Any later collision of the pocketed ball with a ball, or with a cushion that
            // IsNeighbour rejects, clears the flag.
            if (pocketedCollisions >= 2)
                {
                for (int m = 1; m < pocketedCollisions; m++)
                    {
                    ShotEvaluatorCollisionData pocketedBallCollision3 = GetBallCollision(pocketedBallId, m);
                    if (IsCollisionWithBalls(pocketedBallCollision3))
                        {
                        isKiss = false;
                        }
                    else
                        {
                        if (!IsNeighbour(pocketId, pocketedBallCollision3.cushionNum))
                            {
                            isKiss = false;
                            }
                        }
                    }
                }

            if (isKiss)
                {
                return ShotType.Kiss;
                }
            }
        return ShotType.None;
        }

    }
