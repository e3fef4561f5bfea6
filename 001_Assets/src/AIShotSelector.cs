/*
 * Ranks candidate shots against the profile's difficulty threshold and keeps the best few. Shots
 * at or under the threshold come first, highest Rating first. Shots over it follow, easiest first.
 * For threshold 500, shots with (difficulty 400, rating 800), (450, 900) and (1000, 100) are
 * ordered (450, 900), (400, 800), (1000, 100).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Pool.Controller.AI;

using Drarorel.DPPE.ai;

using UnityEngine;
using Random = Drarorel.Utilities.RandomUtil;

internal class AIShotSelector
{
	public const int MAX_NUMBER_OF_SHOTS = 3;
	private AIProfile profile;
	
	public AIShotSelector(AIProfile profile)
	{
		this.profile = profile;
	}

	public List<Drarorel.DPPE.ai.AIShot> GetSelectedShots(List<Drarorel.DPPE.ai.AIShot> allShots, int maxNumberOfShots = MAX_NUMBER_OF_SHOTS)
	{	    
        // Sorts the caller's list in place, so the caller sees the new order too.
        allShots.Sort(CompareShots);
        return allShots.GetRange(0, Math.Min(allShots.Count, maxNumberOfShots));
    }

	private int CompareShots(Drarorel.DPPE.ai.AIShot shot, Drarorel.DPPE.ai.AIShot anotherShot)
	{
        if(shot.Difficulty == anotherShot.Difficulty)
	    {
	        if (shot.Rating == anotherShot.Rating)
	        {
                return 0;
	        }
	        return CompareRaitings(shot, anotherShot);
	    }

        if (shot.Difficulty > profile.ShotsDifficulty)
        {
	        
            if (anotherShot.Difficulty > profile.ShotsDifficulty)
            {
                return shot.Difficulty - anotherShot.Difficulty;
            }

            return 1;
        }

        if (anotherShot.Difficulty <= profile.ShotsDifficulty)
        {
	        
            return CompareRaitings(shot, anotherShot);
        }

        return -1;
    }
    
    private int CompareRaitings(Drarorel.DPPE.ai.AIShot shot, Drarorel.DPPE.ai.AIShot anotherShot)
    {
        if (shot.Rating == anotherShot.Rating)
        {
            // Equal ratings put the lower difficulty first; unequal ones put the higher rating
            // first.
            return shot.Difficulty <= anotherShot.Difficulty ? -1 : 1;
        }
        return shot.Rating <= anotherShot.Rating ? 1 : -1;
    }
    
    
}
