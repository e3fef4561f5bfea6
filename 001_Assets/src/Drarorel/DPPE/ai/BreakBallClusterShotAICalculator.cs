/*
 * For each target the cue ball reaches first, places a search circle beyond it on the cue-to-ball
 * line and counts balls there with BallClusterSeeker. A crowded circle produces a full-force
 * straight shot whose rating gets a small bonus for each ball.
 */
using System;
using System.Collections.Generic;

using Drarorel.DPPE.collisions;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using Drarorel.DPPE.colliders;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;

namespace Drarorel.DPPE.ai
{
    /// <summary>
    /// There are a few criteria for this calculator:
    /// we will check all hits between cue ball and active balls, and find target ball (belonging to group of 4+ balls) that has the most active balls near it.
    /// In that case force will be maximal and angle - 180
    /// </summary>
    public class BreakBallClusterShotAICalculator : BaseShotAICalculator
    {
        public const int CLUSTER_AREA_RADIUS = 1500;

        
        public BreakBallClusterShotAICalculator()
        {
            shotType = ShotType.BreakBallCluster;
        }

        public override List<AIShot> ComputeShot(DPPEScene scene, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
        {
            base.ComputeShot(scene, balls, pockets, cue);
            var shots = new List<AIShot>();
            // Clusters are counted over the full active set, independent of the balls passed in as
            // targets.
            var allBalls = BallUtil.GetBallsByType(BallTypes.Active);

            for (int i = 0; i < balls.Count; ++i)
            {
                var ball = balls[i];
                if (!ball.IsActive)
                    continue;

                var col = AIHelper.GetClosestBallHit(this.scene, cue, cue.Position, ball.Position);
                if (col == null) 
                    continue;

                // Keeps the ball only when it is the first thing the cue ball would hit.
                if (col.Actor1 != ball && col.Actor2 != ball) 
                    continue;

                var toTarget = ball.Position - cue.Position;
                Vector2 fromCuetoTarget = new Vector2(toTarget.X, toTarget.Y);
                // Dividing by the larger component makes that component ±1, and scaling by the
                // radius then sets the circle's centre. Cue (0, 0) and ball (3000, 1000) give
                // offset (1500, 500) and centre (4500, 1500).
                float max = Math.Max(Math.Abs(fromCuetoTarget.x), Math.Abs(fromCuetoTarget.y));
                fromCuetoTarget /= max;

                toTarget = new Vector2Int((int) (fromCuetoTarget.x*CLUSTER_AREA_RADIUS), (int) (fromCuetoTarget.y*CLUSTER_AREA_RADIUS));
                
                Vector2Int center = ball.Position + toTarget;

                int activeBallsCount = BallClusterSeeker.NumberOfBallsClusteringInArea(center, CLUSTER_AREA_RADIUS, scene, allBalls);
                
                if (activeBallsCount >= BallClusterSeeker.MIN_NUMBER_TO_FORM_CLUSTER)
                {
                    var shot = CreateAIShot(ball, col.ContactPoint, 180, AIHelper.GetDistance(cue.Position, ball.Position));
                    // The bonus is 1% per four balls, so 6 balls give 1.015.
                    float coeff = 1 + 0.01f*((float) activeBallsCount/BallClusterSeeker.MIN_NUMBER_TO_FORM_CLUSTER);
                    shot.Rating = (int) (shot.Rating*coeff);
                    shots.Add(shot);
                }
            }

            return shots;
        }


        /// <summary>
        /// With the fixed angle 180 both angle factors are 1, so the rating is (0.6 * min(1, 1500 /
        /// distance) + 0.4) * 1000. At a distance of about 3162 that is 684, and 694 after a 6-ball
        /// bonus.
        /// </summary>
        protected override int ComputeRating(float angle, int distance)
        {
            float angleQuality = (angle - MinAngle) / (180 - MinAngle);
            float angleIQuality = 1;
            if (angle < BadAngle)
            {
                angleIQuality = (angle - MinAngle) / (BadAngle - MinAngle);
            }

            float distanceQuality = Clamp01(1500f / distance);

            float value = ((0.6f * distanceQuality + 0.4f * angleQuality * angleIQuality) * 1000f);
            return (int)value;
        }

        protected override int GetForce(float angle, int distance)
        {
            return AIShot.Forces.MAX;
        }
    }
}
