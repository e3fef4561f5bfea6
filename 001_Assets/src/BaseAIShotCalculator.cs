/*
 * Holds shared state for the shot calculators. ComputeShot only stores balls, pockets and cue in
 * the protected fields and returns null, so each subclass calls it first to fill the fields its
 * helpers read.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseAIShotCalculator
{
	protected const float MIN_ANGLE = 105f; // 45+45+15
	protected const float BAD_ANGLE = 115f; 

	protected List<GameObject> balls;
	protected List<Vector3> pockets;
	protected GameObject cue;

	public BaseAIShotCalculator ()
	{

	}

	public virtual List<AIShot> ComputeShot (List<GameObject> balls, List<Vector3> pockets, GameObject cue)
	{
		this.balls = balls;
		this.pockets = pockets;
		this.cue = cue;
		return null;
	} 

	protected virtual float ComputeRating (float angle, float distance)
	{
		return 0;
	}

	protected virtual float GetForce (float angle, float distance)
	{
		return 1;
	}
}
