/*
 * Detects a combo through two intermediate balls: the cue ball hits ball A, A hits ball B, and B
 * sends the pocketed ball in. Only cushions that IsNeighbour accepts for the pocket are allowed
 * along B's and the pocketed ball's paths. Each pocketed ball is tested in turn, and the first
 * that passes returns ShotType.Combo.
 */
using UnityEngine;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;


public class DoubleComboEvaluatorStrategy : BaseEvaluatorStrategy
    {

    public DoubleComboEvaluatorStrategy()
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
            int firstBallHit = 0;
            int secondBallHit = 0;
            bool isGoldenCombo = false;

            // Ball 0 is the cue ball and is skipped; balls outside the player's group are skipped
            // unless the group is still None, when any object ball counts.
            if (pocketedBallId == 0)
                continue;

            if (BallUtil.GetBallTypeByNum(pocketedBallId) != shotData.playersBallType && shotData.playersBallType != BallTypes.None)
                continue;

            ShotEvaluatorCollisionData cueCollision = GetBallCollision(0, 0); // cue ball first collision
            if (!IsCollisionWithBalls(cueCollision) || IsCollisionWithBall(cueCollision, pocketedBallId))
                continue;

            // The first ball hit is whichever side of the cue's first collision is not the cue
            // ball.
            if (cueCollision.thisColliderBallNum != 0)
                firstBallHit = cueCollision.thisColliderBallNum;
            else
                firstBallHit = cueCollision.otherColliderBallNum;

            int firstBallCollisions = GetBallCollisionCount(firstBallHit);

            if (firstBallCollisions < 2)
                continue;

            // Index 1 skips A's first collision; A's second collision must be with a ball other
            // than the pocketed one, and that ball becomes B.
            ShotEvaluatorCollisionData firstBallCollision = GetBallCollision(firstBallHit, 1); // first ball second collision
            if (!IsCollisionWithBalls(firstBallCollision) || IsCollisionWithBall(firstBallCollision, pocketedBallId))
                continue;

            if (firstBallCollision.thisColliderBallNum != firstBallHit)
                secondBallHit = firstBallCollision.thisColliderBallNum;
            else
                secondBallHit = firstBallCollision.otherColliderBallNum;

            ShotEvaluatorCollisionData secondBallCollision1 = GetBallCollision(secondBallHit, 0); // second ball first collision
            // B must first have been struck by A, and the pocketed ball must first have been
            // struck by B.
            if (!IsCollisionWithBall(secondBallCollision1, firstBallHit))
                continue;

            ShotEvaluatorCollisionData pocketedBallCollision = GetBallCollision(pocketedBallId, 0); // pocketed ball first collision
            if (!IsCollisionWithBall(pocketedBallCollision, secondBallHit))
                continue;

            int secondBallCollisions = GetBallCollisionCount(secondBallHit);
            if (secondBallCollisions < 2)
                continue;

            // In B's later collisions, a cushion that IsNeighbour rejects for the pocket ends the
            // search, other ball contacts are passed over, and reaching the pocketed ball marks
            // the combo. Example: B's list [A, cushion next to pocket, pocketed ball] marks it at
            // j = 2.
            for (int j = 1; j < secondBallCollisions; j++)
                {
                ShotEvaluatorCollisionData secondBallCollision = GetBallCollision(secondBallHit, j);
                if (!IsCollisionWithCushion(secondBallCollision))
                    {
                    if (IsCollisionWithBall(secondBallCollision, pocketedBallId))
                        {
                        isGoldenCombo = true;
                        break;
                        }
                    }
                else
                    {
                    if (!IsNeighbour(pocketId, secondBallCollision.cushionNum))
                        break;
                    }
                }

            // After its first contact with B, the pocketed ball may touch only neighbouring
            // cushions; any later ball contact or other cushion clears the flag.
            if (pocketedCollisions >= 2)
                {
                for (int j = 1; j < pocketedCollisions; j++)
                    {
                    ShotEvaluatorCollisionData pocketedBallCollision2 = GetBallCollision(pocketedBallId, j);
                    if (IsCollisionWithBalls(pocketedBallCollision2))
                        {
                        isGoldenCombo = false;
                        }
                    else
                        {
                        if (!IsNeighbour(pocketId, pocketedBallCollision2.cushionNum))
                            {
                            isGoldenCombo = false;
                            }
                        }
                    }
                }

            if (isGoldenCombo)
                {
                return ShotType.Combo;
                }
            }
        return ShotType.None;
        }

    }
