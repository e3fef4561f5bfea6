using Drarorel.Multiplayer.Simulation;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Counts a combo when the cue ball first hits another ball, that ball hits the pocketed ball
/// first, and the pocketed ball then touches only cushions next to its pocket.
/// </summary>
public class ComboEvaluatorStrategy : BaseEvaluatorStrategy
{
    public ComboEvaluatorStrategy()
    {
        
    }
    public override ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
    {
        base.EvaluateShot(collisions, pocketedBalls, shotData);

        for (int i = 0; i < pocketedBalls.Count; i++)
        {
            int pocketedNum = pocketedBalls[i].pocketedBallNum;
            int collisionsCount = GetBallCollisionCount(pocketedNum);
            int pocketNum = pocketedBalls[i].pocketNum;
            int comboBallToCollide = 0;
            bool isCombo = false;
            //skip if cue ball pocketed
            if (pocketedNum == CUE_BALL_NUM)
                continue;
            //should we sink pocketed ball?
            if (BallUtil.GetBallTypeByNum(pocketedNum) != shotData.playersBallType && shotData.playersBallType != BallTypes.None)
                continue;

            //first collision is with another ball?
            ShotEvaluatorCollisionData cueCollision = GetBallCollision(CUE_BALL_NUM, 0);
            // A direct cue hit on the pocketed ball is not a combo.
            if (!IsCollisionWithBalls(cueCollision) || IsCollisionWithBall(cueCollision, pocketedNum))
                continue;

            //which ball is being collided first?
            if (cueCollision.thisColliderBallNum != CUE_BALL_NUM)
            {
                comboBallToCollide = cueCollision.thisColliderBallNum;
            }
            else
            {
                comboBallToCollide = cueCollision.otherColliderBallNum;
            }

            //if collision is not with the combo ball we are dealing on dead cue end
            ShotEvaluatorCollisionData ballCollision = GetBallCollision(pocketedNum, 0);
            // The pocketed ball's first contact must be the ball the cue struck.
            if (!IsCollisionWithBall(ballCollision, comboBallToCollide))
                continue;

            //age of collisions
            int ballToComboCollsCount = GetBallCollisionCount(comboBallToCollide);
            // The combo ball needs the cue hit plus the hit on the pocketed ball.
            if (ballToComboCollsCount < 2)
                continue;

            //collision of combo ball with cushion is not in direction where pocket is
            for (int j = 1; j < ballToComboCollsCount; j++)
            {
                ShotEvaluatorCollisionData ballCollisionWWW = GetBallCollision(comboBallToCollide, j);
                if (!IsCollisionWithCushion(ballCollisionWWW))
                {
                    // A ball contact with anything else keeps searching, so other balls may be
                    // touched first.
                    if (IsCollisionWithBall(ballCollisionWWW, pocketedNum))
                    {
                        isCombo = true;
                        break;
                    }
                }
                else if (!IsNeighbour(pocketNum, ballCollisionWWW.cushionNum))
                {
                    break;
                }

            }

            //collision of pocketed ball is with combo ball and cushion, but cushion is in pocketing direction
            if (collisionsCount >= 2)
            {
                // Any later ball contact or non-adjacent cushion on the pocketed ball cancels the
                // combo.
                for (int j = 1; j < collisionsCount; j++)
                {
                    ShotEvaluatorCollisionData ballCollisionWWW = GetBallCollision(pocketedNum, j);
                    if (IsCollisionWithBalls(ballCollisionWWW))
                    {
                        isCombo = false;
                    }
                    else if (!IsNeighbour(pocketNum, ballCollisionWWW.cushionNum))
                    {
                        isCombo = false;
                    }
                }
            }

            if (isCombo)
            {
                return ShotType.Combo;
            }
        }

        return ShotType.None;
    }
}
