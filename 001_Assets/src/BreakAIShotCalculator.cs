/*
 * Ignores the table layout and returns one fixed break: straight along negative x, force 10,
 * rating 0.5, with no expected shot type.
 */
using UnityEngine;
using System.Collections.Generic;

public class BreakAIShotCalculator : BaseAIShotCalculator
{
	public BreakAIShotCalculator () : base()
	{
		
	}
	
	public override List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		base.ComputeShot (balls, pockets, cue);
		
		List<AIShot> r = new List<AIShot> ();

		// hard coded break
		AIShot shot = new AIShot ();
		shot.expectedType = ShotType.None;
		shot.direction = new Vector3 (-1,0,0);
		shot.force = 10;
		shot.rating = 0.5f;
		r.Add(shot);

		return r;
	} 
}
