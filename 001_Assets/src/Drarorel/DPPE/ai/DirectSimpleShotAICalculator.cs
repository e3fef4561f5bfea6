/*
 * Proposes plain contact shots that only need the cue ball to touch a ball first. For each active
 * ball, it traces from the cue toward that ball's centre and keeps the ball only when the first
 * collision found involves it. Every such shot gets angle 180, a fixed rating of 100 and the
 * SIMPLE force.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.colliders;
using System.Collections.Generic;

namespace Drarorel.DPPE.ai
{
    public class DirectSimpleShotAICalculator : BaseShotAICalculator
    {
        public DirectSimpleShotAICalculator()
        {
            this.shotType = ShotType.DirectSimple;
        }
        
        public override List<AIShot> ComputeShot(DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
        {
            base.ComputeShot(s, balls, pockets, cue);

            List<AIShot> result = new List<AIShot>();

            for (int i = 0; i < balls.Count; i++)
            {
                DPPEActor ball = balls[i];

                if(!ball.IsActive)
                {
                    continue;
                }

                DPPECollision closestHit = AIHelper.GetClosestBallHit(this.scene, cue, cue.Position, ball.Position);

                if(closestHit == null)
                {
                    continue;
                }

                // The nearest hit may be some other ball lying in the way. Checking both actor
                // slots accepts the target in either position of the collision pair.
                if(closestHit.Actor1 != ball && closestHit.Actor2 != ball)
                {
                    continue;
                }

                // The target is the contact point from the trace, not the ball's centre.
                AIShot shot = this.CreateAIShot(ball, closestHit.ContactPoint, 180, AIHelper.GetDistance(cue.Position, ball.Position));
                result.Add(shot);
            }

            return result;
        }

        protected override int ComputeRating(float angle, int distance)
        {
            return 100;
        }

        protected override int GetForce(float angle, int distance)
        {
            return AIShot.Forces.SIMPLE;
        }
    }
}
