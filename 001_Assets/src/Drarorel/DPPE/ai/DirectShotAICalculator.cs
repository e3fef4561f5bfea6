/*
 * Proposes straight pots. For each ball and pocket, it finds the ghost-ball position behind the
 * ball on the pocket line. It then requires clear paths from ball to pocket and from cue to that
 * position, and a cut angle of at least MinAngle.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using System.Collections.Generic;
using Drarorel.Utilities;

namespace Drarorel.DPPE.ai
{
    public class DirectShotAICalculator : BaseShotAICalculator
    {
        public DirectShotAICalculator()
        {
            this.shotType = ShotType.DirectBall;
        }
        
        public override List<AIShot> ComputeShot(DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
        {
            base.ComputeShot(s, balls, pockets, cue);

            List<AIShot> result = new List<AIShot>();
            // A shot is kept only if it outrates every shot kept before it. The list therefore
            // grows in ascending rating, its last entry is the best, and shots rated 0 or below
            // are dropped.
            int prevRating = 0;

            for (int i = 0; i < balls.Count; i++)
            {
                for (int j = 0; j < pockets.Count; j++)
                {
                    DPPEActor ball = balls[i];
                    Vector2Int pocket = pockets[j].Position;

                    var ghostBall = AIHelper.GetBallHitPositionToPocket(ball.Position, pocket);

                    if (!AIHelper.HasCleanWayToPoint(this.scene, ball, ball.Position, pocket, false))
                    {
                        continue;
                    }

                    float angle = AIHelper.GetAngleBetweenHitAndPocket(cue.Position, ghostBall, pocket);

                    if (angle < MinAngle)
                    {
                        continue;
                    }
                    
                    if(!AIHelper.HasCleanWayToPoint(this.scene, cue, cue.Position, ghostBall, false))
                    {
                        continue;
                    }

                    // Only the ball-to-pocket leg counts toward distance; the cue-to-ghost leg is
                    // not included.
                    int distance = AIHelper.GetDistance(ball.Position, pocket);
                    AIShot shot = this.CreateAIShot(ball, ghostBall, angle, distance);

                    if(shot.Rating > prevRating)
                    {
                        result.Add(shot);
                        prevRating = shot.Rating;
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

            // Distance weighs 0.6 and angle 0.4. For example, angle 180 at distance 3000 gives
            // (0.6*0.5 + 0.4*1*1)*1000 = 700.
            return (int)((0.6f * distancek + 0.4f * angle01 * goodAngleK) * 1000f);
        }
    }
}
