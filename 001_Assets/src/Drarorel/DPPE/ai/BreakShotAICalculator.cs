/*
 * Produces one fixed break shot whatever the table holds: full force along negative X, rating 500
 * and the Break difficulty of 100.
 */
using System.Collections.Generic;

using Drarorel.Multiplayer.Maths;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.colliders;

using UnityEngine;

namespace Drarorel.DPPE.ai
{
	public class BreakShotAICalculator : BaseShotAICalculator
	{
		public BreakShotAICalculator() 
		{
			shotType = ShotType.Break;
		}

		public override List<AIShot> ComputeShot (DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
		{
			base.ComputeShot (s, balls, pockets, cue);
			List<AIShot> shots = new List<AIShot>();
			
			// Accuracy influence keeps its default, so AIPlayer may still rotate this shot.
			AIShot shot = new AIShot (shotType);
			shot.Direction = new Vector2i(-1000, 0);
            shot.Force = AIShot.Forces.MAX;
			shot.Difficulty = BaseDifficultyForShotType(shotType);
            shot.Rating = 500;
			shots.Add(shot);
			
			return shots;
		}
	}
}
