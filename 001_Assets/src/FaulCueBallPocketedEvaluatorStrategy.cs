/*
 * Reports a foul when the cue ball, ball number 0, is among the pocketed balls, and returns None
 * otherwise.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class FaulCueBallPocketedEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public FaulCueBallPocketedEvaluatorStrategy()
        {
        }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {         
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        for (int i = 0; i < pocketedBalls.Count; i++)
            {
            int pocketedBallId = pocketedBalls[i].pocketedBallNum;
            // The first cue-ball entry found returns at once, so several such entries still yield
            // a single FaulCue.
            if(pocketedBallId == 0)            
                return ShotType.FaulCue;
            }    
        return ShotType.None;
        }
    }
