/*
 * Rebuilds the ball GameObjects under the scene's "Balls" object from the match model and places
 * them on the table. DisplaceBalls reads Pool.Model.Match.Balls and calls InstantiateBalls to
 * recreate one cue ball plus one ball per remaining entry. It then sets each position from the
 * model's integer coordinates and stores the cue ball's position in Pool.Model.LastCuBallIntPos.
 * The balls list and cueBall field keep the created objects for GetBalls and GetCueBall.
 */
using System;
using System.Collections.Generic;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Maths;
using UnityEngine;
using Assets.Scripts.Pool;

public class BallDisplacer : IBallDisplacer
{
    private List<GameObject> balls;
    private GameObject cueBall;
    private float startingYPos = 0.25f;


    public void InstantiateBalls(int ballsCount)
    {
        GameObject ballPrefab = (GameObject)Resources.Load("Prefabs/Balls/Ball_Basic");
        GameObject cueBallPrefab = (GameObject)Resources.Load("Prefabs/Balls/CueBall_Basic");
        
        GameObject parent = GameObject.Find("Balls");

        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // stable while this loop runs.
        for (int i = 0; i < parent.transform.childCount; i++)
            GameObject.Destroy(parent.transform.GetChild(i).gameObject);

        balls = new List<GameObject>();

        cueBall = GameObject.Instantiate(cueBallPrefab);
        cueBall.transform.SetParent(parent.transform, false);
        cueBall.name = "CueBall_Basic";
        cueBall.GetComponent<BallGaffer>().Init();
        
        // Starts at 1 because entry 0 is the cue ball: ballsCount 16 yields 15 balls numbered 1 to
        // 15, stored at list indices 0 to 14.
        for (int i = 1; i < ballsCount; i++)
        {
            GameObject newBall = GameObject.Instantiate(ballPrefab);
            newBall.transform.SetParent(parent.transform, false);
            newBall.transform.rotation = UnityEngine.Random.rotation;
            newBall.GetComponent<Ball>().BallNum = i;
            newBall.GetComponent<BallGaffer>().Init();
            balls.Add(newBall);
        }
    }

    public List<Vector2i> DisplaceBalls()
    {
        Drarorel.Multiplayer.Simulation.Ball[] ballList = Pool.Model.Match.Balls;

        InstantiateBalls(ballList.Length);

        List<Vector2i> ballsIntPos = new List<Vector2i>();

        // Model positions are integers in thousandths of a Unity unit, so X 1500 becomes 1.5.
        int divideBy = 1000;

        cueBall.transform.localPosition = new Vector3((float)ballList[0].Position.X / divideBy, startingYPos, (float)ballList[0].Position.Y / divideBy);
        ballsIntPos.Add(ballList[0].Position);

        Pool.Model.LastCuBallIntPos = ballList[0].Position;
        Drarorel.Diagnostics.Logger.WriteWarning("Physics","LastCuBallIntPos: "+Pool.Model.LastCuBallIntPos.X +", "+ Pool.Model.LastCuBallIntPos.Y);

        for (int i = 1; i < ballList.Length; i++)
        {
            Drarorel.Multiplayer.Simulation.Ball ball = ballList[i];
            balls[i - 1].transform.localPosition = new Vector3((float)ball.Position.X / divideBy, startingYPos, (float)ball.Position.Y / divideBy);
            ballsIntPos.Add(ballList[i].Position);
        }

        return ballsIntPos;
    }

    public List<GameObject> GetBalls()
    {
        return balls;
    }

    public GameObject GetCueBall()
    {
        return cueBall;
    }
}
