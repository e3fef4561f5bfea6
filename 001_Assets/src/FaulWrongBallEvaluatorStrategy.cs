/*
 * Checks that the cue ball's first contact with another ball is with a ball of the player's group.
 * With an open table, where the group is None, no wrong-ball foul is possible.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;

public class FaulWrongBallEvaluatorStrategy : BaseEvaluatorStrategy
    {
    public FaulWrongBallEvaluatorStrategy()
        {
        }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
        {
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        int cueBallCollisionsCount = GetBallCollisionCount(0);

        if(shotData.playersBallType == BallTypes.None)
            return ShotType.None;            

        // Only the first ball contact counts: cushion collisions before it are skipped, and the
        // loop returns at that contact.
        for (int i = 0; i < cueBallCollisionsCount; i++)
            {                
            ShotEvaluatorCollisionData cueBallCollision = GetBallCollision(0, i);
            if (IsCollisionWithBalls(cueBallCollision))
                {
                int ballID;
                if (cueBallCollision.otherColliderBallNum != 0)
                    ballID = cueBallCollision.otherColliderBallNum;
                else
                    ballID = cueBallCollision.thisColliderBallNum;

                if (BallUtil.GetBallTypeByNum(ballID) == shotData.playersBallType)
                    return ShotType.None;			

                return ShotType.FaulWrongBall;
                }

            }

        // A shot whose cue ball touches no ball at all, or has no collisions, is also a wrong-ball
        // foul.
        return ShotType.FaulWrongBall;
        }

    }
