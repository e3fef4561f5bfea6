/*
 * Tuning values for an AI player: aim accuracy, the difficulty threshold that shots are ranked
 * against, and the shot types it favours.
 */
using System.Collections.Generic;

using Drarorel.DPPE.ai;
using Drarorel.DPPE.math;

public class AIProfile
{

	public float Accuracy = 0;
	public float ShotsDifficulty = 0;
	public IList<ShotType> ShotsPriorities = new List<ShotType>();

	public AIProfile()
	{
	}

    public override string ToString()
    {
        return "Accuracy: " + Accuracy + " ShotsDifficulty: " + ShotsDifficulty;
    }

}
