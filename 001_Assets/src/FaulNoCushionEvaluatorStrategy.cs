/*
 * Flags a no-cushion foul: a shot that pockets nothing and has no cushion collision anywhere in
 * the collision list.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class FaulNoCushionEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public FaulNoCushionEvaluatorStrategy()
        {
        }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        // Any pocketed entry, even the cue ball, cancels this foul; an empty collision list with
        // nothing pocketed yields FaulCushion.
        if(pocketedBalls.Count > 0)
            return ShotType.None;

        for (int i = 0; i < collisions.Count; i++)
            {
            if(IsCollisionWithCushion(collisions[i]))
                return ShotType.None;
            }

        return ShotType.FaulCushion;
        }

    }
