/*
 * Reports MultiBall when exactly two pocketed balls count for the player, using the same counting
 * as Multiball3EvaluatorStrategy.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class MultiballEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public MultiballEvaluatorStrategy()
        {
        }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        int pocketedBallsToCount = 0;

        for (int i = 0; i < pocketedBalls.Count; i++)
            {
            int pocketedBallId = pocketedBalls[i].pocketedBallNum;

            // While the group is None, every pocketed entry counts, ball 0 included; otherwise
            // only balls whose type matches count.
            if (BallUtil.GetBallTypeByNum(pocketedBallId) == shotData.playersBallType || shotData.playersBallType == BallTypes.None)
                {
                pocketedBallsToCount++;
                }
            }

        // Exactly 2 means three pocketed balls do not also report MultiBall.
        if (pocketedBallsToCount == 2)
            return ShotType.MultiBall;

        return ShotType.None;
        }

    }
