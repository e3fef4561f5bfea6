using System.Collections.Generic;
using Drarorel.Multiplayer.Context.Time;
using UnityEngine;
using Drarorel.Multiplayer.Simulation;

public class ShotEvaluatorModel
{
    private List<ShotEvaluatorCollisionData> collisions;
    private List<ShotEvaluatorPocketData> ballsPocketed;
    private ShotEvaluatorShotData shotData;
    private bool isCleaned;

    public ShotEvaluatorModel ()
    {
        collisions = new List<ShotEvaluatorCollisionData>();
        ballsPocketed = new  List<ShotEvaluatorPocketData>();
        shotData = new ShotEvaluatorShotData();

    }

    public void Destroy ()
    {
        ballsPocketed = null;
        collisions = null;
    }
    /// <summary>
    /// Cleans once and caches; collisions added after the first read stay uncleaned until
    /// ResetShotData clears the flag.
    /// </summary>
    public List<ShotEvaluatorCollisionData> GetCollisions ()
    {
        if (!isCleaned)
        {
            CleanCollisions();    
        }
        return collisions;
    }
    
    public List<ShotEvaluatorPocketData> GetPocketData ()
    {
        if (!isCleaned)
        {
            CleanCollisions();    
        }
        return ballsPocketed;
    }

	public ShotEvaluatorShotData GetShotData()
	{
		return shotData;
	}

	public void SetSpinAngle(float angle)
	{
		shotData.spinAngle = angle;
	}

	public void SetPlayerBallType( Drarorel.Multiplayer.Simulation.BallTypes type)
	{
		shotData.playersBallType = type;
	}
    
    /// <summary>
    /// Records a contact without a point, so the point stays zero and only swapped colliders are
    /// merged during cleaning.
    /// </summary>
    public void AddCollision (GameObject c1, GameObject c2)
    {
        ShotEvaluatorCollisionData data = new ShotEvaluatorCollisionData();
        data.point = Vector3.zero;
        data.thisColliderName = c1.GetComponent<Collider>().name;
        data.otherColliderName = c2.GetComponent<Collider>().name;
        data.thisColliderInstanceID = c1.GetComponent<Collider>().GetInstanceID();
        data.otherColliderInstanceID = c2.GetComponent<Collider>().GetInstanceID();
        if (c1.GetComponent<Collider>().GetComponent<Ball>() != null)
        {
            data.thisColliderBallNum = c1.GetComponent<Collider>().GetComponent<Ball>().BallNum;
        }
        else
        {
            // A collider without a Ball is treated as a cushion whose number is its name's last
            // character; a name ending in a non-digit makes int.Parse throw. When both colliders
            // are cushions, the second one overwrites cushionNum.
            data.cushionNum = int.Parse(c1.GetComponent<Collider>().name[c1.GetComponent<Collider>().name.Length - 1].ToString());
        }
        
        if (c2.GetComponent<Collider>().GetComponent<Ball>() != null)
        {
            data.otherColliderBallNum = c2.GetComponent<Collider>().GetComponent<Ball>().BallNum;
        }
        else
        {
            data.cushionNum = int.Parse(c2.GetComponent<Collider>().name[c2.GetComponent<Collider>().name.Length - 1].ToString());
        }
        
        collisions.Add(data);
    }
    
    public void AddCollision (Collision c)
    {
        ShotEvaluatorCollisionData data = new ShotEvaluatorCollisionData();
        // Uses only the first contact point of the collision.
        ContactPoint cp = c.contacts[0];
        data.point = cp.point;
        data.thisColliderName = cp.thisCollider.name;
        data.otherColliderName = cp.otherCollider.name;
        data.thisColliderInstanceID = cp.thisCollider.GetInstanceID();
        data.otherColliderInstanceID = cp.otherCollider.GetInstanceID();
        if (cp.thisCollider.GetComponent<Ball>() != null)
        {
            data.thisColliderBallNum = cp.thisCollider.GetComponent<Ball>().BallNum;
        }
        else
        {
            data.cushionNum = int.Parse(cp.thisCollider.name[cp.thisCollider.name.Length - 1].ToString());
        }
        
        if (cp.otherCollider.GetComponent<Ball>() != null)
        {
            data.otherColliderBallNum = cp.otherCollider.GetComponent<Ball>().BallNum;
        }
        else
        {
            data.cushionNum = int.Parse(cp.otherCollider.name[cp.otherCollider.name.Length - 1].ToString());
        }

        collisions.Add(data);
    }
    
    /// <summary>
    /// Drops the mirrored copy of a contact reported from both colliders, matched by swapped
    /// instance IDs and an equal point, so each contact is kept once. Cost is quadratic in the
    /// number of collisions.
    /// </summary>
    private void CleanCollisions ()
    {
        List<ShotEvaluatorCollisionData> cleanedList = new List<ShotEvaluatorCollisionData>();
        for (int i = 0; i < collisions.Count; i++)
        {
            bool addData = true;
            ShotEvaluatorCollisionData data = collisions[i];
            for (int j = 0; j < cleanedList.Count; j++)
            {
                ShotEvaluatorCollisionData addedData = cleanedList[j];
                if (addedData.thisColliderInstanceID == data.otherColliderInstanceID &&
                    addedData.otherColliderInstanceID == data.thisColliderInstanceID &&
                    addedData.point == data.point)
                {
                    addData = false;
                    break;
                }
                
            }
            if (addData)
            {
                cleanedList.Add(collisions[i]);
            }
        }

        collisions = cleanedList;
        isCleaned = true;
    }

    public void AddBallPocketed (int ballNum, int pocketNum)
    {
        ShotEvaluatorPocketData data = new ShotEvaluatorPocketData();
        data.pocketNum = pocketNum;
        data.pocketedBallNum = ballNum;
        ballsPocketed.Add(data);
    }
    
    public void ResetShotData ()
    {
        collisions = new List<ShotEvaluatorCollisionData>();
        ballsPocketed = new  List<ShotEvaluatorPocketData>();
        shotData = new ShotEvaluatorShotData();
        isCleaned = false;
    }
    
    /// <summary>
    /// Forces a cleaning pass even if one already ran, then logs each collision and pocketing.
    /// </summary>
    public void WriteAll ()
    {
        CleanCollisions();
        for (int i = 0; i < collisions.Count; i++)
        {
            Debug.Log(collisions[i].thisColliderName + " -- " + collisions[i].otherColliderName + " -- " + collisions[i].cushionNum 
                + " - " + collisions[i].otherColliderBallNum + " - " + collisions[i].thisColliderBallNum);
        }
        
        for (int i = 0; i < ballsPocketed.Count; i++)
        {
            Debug.Log(ballsPocketed[i].pocketedBallNum + " -- " + ballsPocketed[i].pocketNum);
        }
    }
}

/// <summary>
/// Descibes a collision which occured during simulation, either with a ball or a playing area cushion
/// </summary>
public class ShotEvaluatorCollisionData
{
    /// <summary>
    /// The location of the collision point on world space
    /// </summary>
    public Vector3 point;
    /// <summary>
    /// The name of the 'this' collider
    /// </summary>
    public string thisColliderName;
    /// <summary>
    /// The name of the 'other' collider
    /// </summary>
    public string otherColliderName;
    /// <summary>
    /// If either collider is a ball then this will contain the number of that ball.
    /// </summary>
    public int thisColliderBallNum = -1;
    /// <summary>
    /// If either collider is a ball then this will contain the number of that ball.
    /// </summary>
    public int otherColliderBallNum = -1;
    /// <summary>
    /// If either collider is a playing area cushion or side then this will contain the number of
    /// that cushion or side
    /// </summary>
    public int cushionNum = -1;
    public int thisColliderInstanceID;
    public int otherColliderInstanceID;
}

/// <summary>
/// Describes a pocketing of a ball during the simulation
/// </summary>
public class ShotEvaluatorPocketData
{
    /// <summary>
    /// The number of the ball which was pocketed.
    /// </summary>
    public int pocketedBallNum;
    /// <summary>
    /// The number of the pocket which the ball was pocketed in.
    /// </summary>
    public int pocketNum;
}

public class ShotEvaluatorShotData
{
	public float spinAngle;
	public BallTypes playersBallType;
}
