/*
 * Reports MultiBall3 when three or more pocketed balls count for the player: balls of the player's
 * group, or every entry, the cue ball included, while the group is None.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;

public class Multiball3EvaluatorStrategy : BaseEvaluatorStrategy
    {
    public Multiball3EvaluatorStrategy()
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

        // With NoTrick taking exactly 1 and Multiball exactly 2, only counts of 3 or more are
        // reported here.
        if (pocketedBallsToCount > 2)
            return ShotType.MultiBall3;

        return ShotType.None;
        }

    }
