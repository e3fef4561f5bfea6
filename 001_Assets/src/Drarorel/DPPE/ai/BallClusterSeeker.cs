/*
 * Counts active balls within a circle; the cluster-break calculator uses it to judge whether an
 * area is crowded.
 */
using System.Collections.Generic;
using Drarorel.DPPE.colliders;
using Drarorel.DPPE.math;
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;

namespace Drarorel.DPPE.ai
{
    public class BallClusterSeeker
    {
        /// <summary>
        /// Fewest balls in the search circle for BreakBallClusterShotAICalculator to accept a
        /// cluster shot.
        /// </summary>
        public const int MIN_NUMBER_TO_FORM_CLUSTER = 4;
        
        public BallClusterSeeker()
        {
        }

        /// <summary>
        /// The distance test is inclusive, so a ball exactly radius away counts. With no list
        /// given, the active balls are fetched from BallUtil.
        /// </summary>
        public static int NumberOfBallsClusteringInArea(Vector2Int center, int radius, DPPEScene scene, List<int> allActiveBalls = null)
        {
            if (allActiveBalls == null)
            {
                allActiveBalls = BallUtil.GetBallsByType(BallTypes.Active);
            }
            var balls = new List<DPPEActor>();
            DPPEActor ball = null;
            for (int i = 0; i < allActiveBalls.Count; ++i)
            {
                ball = scene.GetActor(allActiveBalls[i]) as DPPEActor;
                if (Vector2Int.Distance(center, ball.Position) <= radius)
                {
                    balls.Add(ball);    
                }
            }
            
            return balls.Count;
        }
    }
}
