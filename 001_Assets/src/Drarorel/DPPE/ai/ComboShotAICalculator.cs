/*
 * Proposes combination shots, where the cue ball strikes one object ball and that ball drives a
 * second ball into a pocket. For every ordered pair of distinct balls and every pocket, it works
 * backwards from the pocket: first the contact position on the pocketed ball, then the position
 * where the cue must meet the other ball. A candidate survives only if both cut angles reach
 * MinAngle and all three straight paths are clear. Survivors are returned unsorted.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using System;
using System.Collections.Generic;

namespace Drarorel.DPPE.ai
{
    public class ComboShotAICalculator : BaseShotAICalculator
    {
        public ComboShotAICalculator()
        {
            this.shotType = ShotType.Combo;
        }
        
        public override List<AIShot> ComputeShot(DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
        {
            // The base call comes first because the checks below read this.scene, which this class
            // never assigns itself.
            base.ComputeShot(s, balls, pockets, cue);

            List<AIShot> result = new List<AIShot>();

            for (int i = 0; i < balls.Count; i++)
            {
                for (int j = 0; j < pockets.Count; j++)
                {
                    // Looping k over all balls yields every ordered pair. Ball i is the one
                    // pocketed and ball k is the one the cue strikes, so n balls and p pockets
                    // give n*(n-1)*p candidates.
                    for (int k = 0; k < balls.Count; k++)
                    {
                        if (i == k)
                        {
                            continue;
                        }
                        
                        DPPEActor ball1 = balls[i];
                        DPPEActor ball2 = balls[k];
                        Vector2Int pocket = pockets[j].Position;

                        var ghostBall = AIHelper.GetBallHitPositionToPocket(ball1.Position, pocket);
                        var ghostBall2 = AIHelper.GetBallHitPositionToPocket(ball2.Position, ghostBall);

                        float ghostBall2angle = AIHelper.GetAngleBetweenHitAndPocket(cue.Position, ghostBall2, ghostBall);

                        if(ghostBall2angle < MinAngle)
                        {
                            continue;
                        }

                        var ball1HitAngle = AIHelper.GetAngleBetweenHitAndPocket(ball2.Position, ghostBall, pocket);
                        if(ball1HitAngle < MinAngle)
                        {
                            continue;
                        }

                        if(!AIHelper.HasCleanWayToPoint(this.scene, ball1, ball1.Position, pocket, true))
                        {
                            continue;
                        }

                        if(!AIHelper.HasCleanWayToPoint(this.scene, cue, cue.Position, ghostBall2, true))
                        {
                            continue;
                        }

                        if(!AIHelper.HasCleanWayToPoint(this.scene, ball2, ball2.Position, ghostBall, true))
                        {
                            continue;
                        }

                        var distance = AIHelper.GetDistance(ball1.Position, pocket) + AIHelper.GetDistance(ball2.Position, ghostBall) + AIHelper.GetDistance(cue.Position, ghostBall);

                        // The shot targets ball2, the ball the cue actually hits, and passes the
                        // smaller of the two angles so the harder cut decides the rating.
                        AIShot shot = this.CreateAIShot(ball2, ghostBall2, Math.Min(ghostBall2angle, ball1HitAngle), distance);
                        result.Add(shot);
                    }
                }
            }

            return result;
        }

        protected override int ComputeRating(float angle, int distance)
        {
            float angle01 = (angle - MinAngle) / (180 - MinAngle);

            float goodAngleK = 1f;

            if (angle < BadAngle)
            {
                goodAngleK = (angle - MinAngle) / (BadAngle - MinAngle);
            }

            float distancek = Clamp01((float)(1500) / (float)distance);

            // Angle weighs 0.8 and the distance factor Clamp01(1500/distance) weighs 0.2. For
            // example, 180 degrees at distance 3000 gives (0.2*0.5 + 0.8*1*1)*1000 = 900.
            return (int)((0.2f * distancek + 0.8f * angle01 * goodAngleK) * 1000f);
        }
    }
}
