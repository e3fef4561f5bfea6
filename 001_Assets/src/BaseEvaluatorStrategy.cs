/*
 * Shared helpers for shot classifiers. EvaluateShot stores the shot's collision and pocket lists
 * and returns None. Subclasses call it first, and every lookup helper then scans the stored
 * collision list in its recorded order. A collision record names up to two balls and a cushion
 * number, where -1 means no cushion. IsOpposite and IsNeighbour are fixed tables relating pocket
 * numbers 1 to 6 to cushion numbers 1 to 6.
 */
using Drarorel.Multiplayer.Simulation;
using System.Collections.Generic;

public class BaseEvaluatorStrategy
{
    protected const int CUE_BALL_NUM = 0;
    /// <summary>
    /// Null until EvaluateShot runs; the lookup helpers read it without a null check.
    /// </summary>
    List<ShotEvaluatorCollisionData> currentCollisions;
    List<ShotEvaluatorPocketData> currentPocketedBalls;

    public BaseEvaluatorStrategy()
    {

    }

    public virtual ShotType EvaluateShot(List<ShotEvaluatorCollisionData> collisions, List<ShotEvaluatorPocketData> pocketedBalls, ShotEvaluatorShotData shotData)
    {
        currentCollisions = collisions;
        currentPocketedBalls = pocketedBalls;
        return ShotType.None;
    }

    /// <summary>
    /// Returns the collisionOrder-th record (zero-based) that names ballNum on either side, or null
    /// if there are fewer. Example: with records (0,5), (5,7), (0,3), ball 5 gives (0,5) for order
    /// 0, (5,7) for order 1 and null for order 2.
    /// </summary>
    protected ShotEvaluatorCollisionData GetBallCollision(int ballNum, int collisionOrder)
    {
        int localCollisionOrder = 0;
        for (int i = 0; i < currentCollisions.Count; i++)
        {
            if (currentCollisions[i].otherColliderBallNum == ballNum ||
               currentCollisions[i].thisColliderBallNum == ballNum)
            {
                if (localCollisionOrder == collisionOrder)
                {
                    return currentCollisions[i];
                }
                else
                {
                    localCollisionOrder++;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Counts records naming ballNum on either side; a record naming it on both sides counts once,
    /// matching the orders GetBallCollision can return.
    /// </summary>
    protected int GetBallCollisionCount(int ballNum)
    {
        int localCollisionCount = 0;
        for (int i = 0; i < currentCollisions.Count; i++)
        {
            if (currentCollisions[i].otherColliderBallNum == ballNum ||
              currentCollisions[i].thisColliderBallNum == ballNum)
            {
                localCollisionCount++;
            }
        }
        return localCollisionCount;
    }

    /// <summary>
    /// A cushion contact is any record whose cushionNum isn't -1; null gives false.
    /// </summary>
    protected bool IsCollisionWithCushion(ShotEvaluatorCollisionData collision)
    {
        if (collision == null)
            return false;

        return collision.cushionNum != -1;
    }

    /// <summary>
    /// Treats every non-null record without a cushion as a ball-to-ball contact.
    /// </summary>
    protected bool IsCollisionWithBalls(ShotEvaluatorCollisionData collision)
    {
        if (collision == null)
            return false;

        return !IsCollisionWithCushion(collision);
    }

    /// <summary>
    /// True when ballNum appears on either side; the cushion number is not checked.
    /// </summary>
    protected bool IsCollisionWithBall(ShotEvaluatorCollisionData collision, int ballNum)
    {
        if (collision == null)
            return false;

        if (collision.otherColliderBallNum == ballNum || collision.thisColliderBallNum == ballNum)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tests by ball type through BallUtil, not by comparing with CUE_BALL_NUM.
    /// </summary>
    protected bool IsCollisionWithCue(ShotEvaluatorCollisionData collision)
    {
        if (collision == null)
            return false;

        return BallUtil.GetBallTypeByNum(collision.otherColliderBallNum) == BallTypes.Cue || BallUtil.GetBallTypeByNum(collision.thisColliderBallNum) == BallTypes.Cue;
    }

    /// <summary>
    /// Keyed by cushion: cushions 1 and 4 list four pockets each, cushions 2 and 3 share pockets 1
    /// to 3, and cushions 5 and 6 share pockets 4 to 6. Any other cushion number, including -1,
    /// gives false.
    /// </summary>
    protected bool IsOpposite(int pocketNum, int cushionNum)
    {
        switch (cushionNum)
        {
            case 1:
                if (pocketNum == 1 || pocketNum == 2 || pocketNum == 6 || pocketNum == 5)
                {
                    return true;
                }
                break;
            case 2:
                if (pocketNum == 1 || pocketNum == 2 || pocketNum == 3)
                {
                    return true;
                }
                break;
            case 3:
                if (pocketNum == 1 || pocketNum == 2 || pocketNum == 3)
                {
                    return true;
                }
                break;
            case 4:
                if (pocketNum == 2 || pocketNum == 5 || pocketNum == 3 || pocketNum == 4)
                {
                    return true;
                }
                break;
            case 5:
                if (pocketNum == 6 || pocketNum == 5 || pocketNum == 4)
                {
                    return true;
                }
                break;
            case 6:
                if (pocketNum == 6 || pocketNum == 5 || pocketNum == 4)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    /// <summary>
    /// Keyed by pocket: pocket p pairs with cushions p+3 and p+4, wrapping past 6, so pocket 3
    /// pairs with cushions 6 and 1; other pocket numbers give false.
    /// </summary>
    protected bool IsNeighbour(int pocketNum, int cushionNum)
    {
        switch (pocketNum)
        {
            case 1:
                if (cushionNum == 4 || cushionNum == 5)
                {
                    return true;
                }
                break;
            case 2:
                if (cushionNum == 5 || cushionNum == 6)
                {
                    return true;
                }
                break;
            case 3:
                if (cushionNum == 6 || cushionNum == 1)
                {
                    return true;
                }
                break;
            case 4:
                if (cushionNum == 1 || cushionNum == 2)
                {
                    return true;
                }
                break;
            case 5:
                if (cushionNum == 2 || cushionNum == 3)
                {
                    return true;
                }
                break;
            case 6:
                if (cushionNum == 3 || cushionNum == 4)
                {
                    return true;
                }
                break;
        }
        return false;
    }
}
