using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;

/// <summary>
/// The balls of the table scene and the ball types of the standard numbering: 0 is the cue ball,
/// 1 to 7 solids, 8 the black, 9 to 15 stripes. A ball's number is its ID.
/// </summary>
public static class BallUtil
{
    private static List<GameObject> balls = new List<GameObject>();
    private static Transform[] ballTransforms;
    private static GameObject[] pockets;

    /// <summary>
    /// The transforms of the table's balls, in ball order; null before SetBalls.
    /// </summary>
    public static Transform[] BallTransforms
    {
        get { return ballTransforms; }
    }

    public static void SetBalls(List<GameObject> tableBalls)
    {
        balls = new List<GameObject>(tableBalls);
        ballTransforms = new Transform[balls.Count];
        for (int i = 0; i < balls.Count; i++)
        {
            ballTransforms[i] = balls[i].transform;
        }
    }

    /// <summary>
    /// Forgets the balls and pockets of the scene, e.g. when the scene is loaded anew.
    /// </summary>
    public static void Reset()
    {
        balls = new List<GameObject>();
        ballTransforms = null;
        pockets = null;
    }

    public static List<GameObject> GetAllBalls()
    {
        return balls;
    }

    public static GameObject GetBallByNum(int num)
    {
        return num >= 0 && num < balls.Count ? balls[num] : null;
    }

    /// <summary>
    /// Pocket 0..5 of the physics is the scene object Pocket1..Pocket6.
    /// </summary>
    public static GameObject GetPocketByNum(int num)
    {
        if (pockets == null)
        {
            pockets = new GameObject[6];
        }
        if (pockets[num] == null)
        {
            pockets[num] = GameObject.Find("Pocket" + (num + 1));
        }
        return pockets[num];
    }

    public static BallTypes GetBallTypeByNum(int num)
    {
        if (num == 0)
        {
            return BallTypes.Cue;
        }
        if (num >= 1 && num <= 7)
        {
            return BallTypes.Solid;
        }
        if (num == 8)
        {
            return BallTypes.Black;
        }
        if (num >= 9 && num <= 15)
        {
            return BallTypes.Stripe;
        }
        return BallTypes.None;
    }

    public static BallTypes GetBallTypeByID(int id)
    {
        return GetBallTypeByNum(id);
    }

    /// <summary>
    /// Solid and Stripe swap; any other type stays as it is.
    /// </summary>
    public static BallTypes GetOppositeBallType(BallTypes type)
    {
        if (type == BallTypes.Solid)
        {
            return BallTypes.Stripe;
        }
        if (type == BallTypes.Stripe)
        {
            return BallTypes.Solid;
        }
        return type;
    }

    /// <summary>
    /// IDs of the current match's balls still on the table that are of the type. None (groups not
    /// yet chosen) gives the solids and stripes, Active every object ball.
    /// </summary>
    public static List<int> GetBallsByType(BallTypes type)
    {
        List<int> result = new List<int>();
        Drarorel.Multiplayer.Simulation.Ball[] matchBalls = Assets.Scripts.Pool.Pool.Model.Match.Balls;
        for (int i = 0; i < matchBalls.Length; i++)
        {
            if (matchBalls[i].State != BallState.Live)
            {
                continue;
            }
            BallTypes ballType = GetBallTypeByID(matchBalls[i].ID);
            bool wanted;
            if (type == BallTypes.None)
            {
                wanted = ballType == BallTypes.Solid || ballType == BallTypes.Stripe;
            }
            else if (type == BallTypes.Active)
            {
                wanted = ballType == BallTypes.Solid || ballType == BallTypes.Stripe || ballType == BallTypes.Black;
            }
            else
            {
                wanted = ballType == type;
            }
            if (wanted)
            {
                result.Add(matchBalls[i].ID);
            }
        }
        return result;
    }
}
