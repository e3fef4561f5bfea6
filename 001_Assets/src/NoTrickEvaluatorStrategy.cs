/*
 * Reports a plain pocketed Ball when exactly one pocketed ball counts for the player, under the
 * same rule the multiball strategies use.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;

public class NoTrickEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public NoTrickEvaluatorStrategy()
        {
        }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        int pocketedBallsToCount = 0;

        for (int i = 0; i < pocketedBalls.Count; i++)
            {
            int pocketedBallId = pocketedBalls[i].pocketedBallNum;

            if (BallUtil.GetBallTypeByNum(pocketedBallId) == shotData.playersBallType || shotData.playersBallType == BallTypes.None)
                {
                pocketedBallsToCount++;
                }
            }

        // Zero counted balls, and two or more, both give None, so Ball, MultiBall and MultiBall3
        // never come from the same count.
        if (pocketedBallsToCount == 1)
            return ShotType.Ball;

        return ShotType.None;
        }

    }
