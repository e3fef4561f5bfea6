/*
 * Classifies a shot as a bank shot. It looks at each pocketed ball that isn't the cue ball and
 * that belongs to the shooter's type, or any ball while the shooter has no type. For such a ball,
 * the ball's first contact and the cue ball's first contact must be with each other, and then the
 * ball's later contacts are scanned. It returns Bank for the first ball that qualifies, else None.
 */
using Drarorel.Multiplayer.Simulation;
using System.Collections.Generic;
using UnityEngine;

public class BankEvaluatorStrategy : BaseEvaluatorStrategy
{
    public BankEvaluatorStrategy()
    {

    }

    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
    {
        // Stores the lists so the base helpers read this shot's collisions.
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        for (int i = 0; i < pocketedBalls.Count; i++)
        {
            int pocketedNum = pocketedBalls[i].pocketedBallNum;
            int collisionsCount = GetBallCollisionCount(pocketedNum);
            int pocketNum = pocketedBalls[i].pocketNum;
            bool isBank = false;
            //skip if cue ball pocketed
            if (pocketedNum == CUE_BALL_NUM)
                continue;
            //should we sink pocketed ball?
            if (BallUtil.GetBallTypeByNum(pocketedNum) != shotData.playersBallType && shotData.playersBallType != BallTypes.None)
                continue;

            //first collision is with cue ball?
            ShotEvaluatorCollisionData ballCollision = GetBallCollision(pocketedNum, 0);
            if (!IsCollisionWithCue(ballCollision))
                continue;

            ShotEvaluatorCollisionData cueCollision = GetBallCollision(CUE_BALL_NUM, 0);
            if (!IsCollisionWithBall(cueCollision, pocketedNum))
                continue;

            //age of ball collisions
            if (collisionsCount < 2)
                continue;

            // A cushion opposite the pocket sets isBank, and the flag stays set through later
            // cushions; any later ball contact clears it and ends the scan. Example: ball 3 into
            // pocket 2 with contacts [cue ball, cushion 4] makes IsOpposite(2, 4) true, so the
            // result is Bank.
            for (int j = 1; j < collisionsCount; j++)
            {
                ShotEvaluatorCollisionData ballCollisionWWW = GetBallCollision(pocketedNum, j);
                if (IsCollisionWithCushion(ballCollisionWWW))
                {
                    if (IsOpposite(pocketNum, ballCollisionWWW.cushionNum))
                    {
                        isBank = true;
                    }
                }
                else if (IsCollisionWithBalls(ballCollisionWWW))
                {
                    isBank = false;
                    break;
                }
            }

            if (isBank)
            {
                return ShotType.Bank;
            }
        }

        return ShotType.None;
    }
}
