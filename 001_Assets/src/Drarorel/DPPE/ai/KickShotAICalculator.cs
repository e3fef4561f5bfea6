/*
 * Proposes one-cushion kick pots, where the cue ball bounces off the top or bottom cushion and
 * then strikes a ball into a pocket. For each ball and pocket with a clear ball-to-pocket path, it
 * mirrors the ghost-ball position across each cushion, aims at that image, and traces the cue's
 * path to the first cushion contact. A candidate is kept if that cushion is axis-aligned, both
 * legs of the bounce are clear, and the cut angle measured from the bounce point reaches 95.
 * Survivors are returned unsorted.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.colliders;
using System.Collections.Generic;

namespace Drarorel.DPPE.ai
{
    public class KickShotAICalculator : BaseShotAICalculator
    {
        public KickShotAICalculator()
        {
            this.shotType = ShotType.Kick;
        }
        
        protected override float MinAngle
        {
            get
            {
                // Shot has to be kick based, not direct
                return 95;
            }
        }

        protected override float BadAngle
        {
            get
            {
                // Should look good on mirror shots
                return 130;
            }
        }

        public override List<AIShot> ComputeShot(DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
        {
            base.ComputeShot(s, balls, pockets, cue);

            List<AIShot> result = new List<AIShot>();
            List<CushionPosition> cushionPositions = new List<CushionPosition>
            {
                CushionPosition.Top,
                CushionPosition.Bottom
            };

            for (int i = 0; i < balls.Count; i++)
            {
                for (int j = 0; j < pockets.Count; j++)
                {
                    DPPEActor ball = balls[i];
                    Vector2Int pocket = pockets[j].Position;

                    Vector2Int ghostBall = AIHelper.GetBallHitPositionToPocket(ball.Position, pocket);

                    if (!AIHelper.HasCleanWayToPoint(this.scene, ball, ball.Position, pocket, true))
                    {
                        continue;
                    }

                    for (int k = 0; k < cushionPositions.Count; k ++)
                    {
                        // Aiming at the ghost position's reflection across the cushion makes the
                        // rebound head for the real ghost position, since the reflected path
                        // mirrors the incoming one.
                        Vector2Int hitPos = AIHelper.GetMirroredBallPosition(this.scene, cue, ghostBall, cushionPositions[k]);
                        Vector2Int direction = AIHelper.GetDirection(cue.Position, hitPos);

                        var cushionHit = AIHelper.GetClosestBallHitWithCushion(this.scene, cue, cue.Position, direction);

                        if(cushionHit == null)
                        {
                            continue;
                        }

                        // A normal with both components nonzero marks a diagonal segment, where
                        // the top/bottom mirror construction does not match, so the candidate is
                        // dropped.
                        Vector2Int normal = (cushionHit.Actor2.Collider as DPPELineCollider).Normal;
                        if(normal.X != 0 && normal.Y != 0)
                        {
                            continue;
                        }

                        Vector2Int secondHitPoint = cushionHit.ContactPoint;
                        
                        if (!AIHelper.HasCleanWayToPoint(this.scene, cue, cue.Position, secondHitPoint, false))
                        {
                            continue;
                        }

                        if (!AIHelper.HasCleanWayToPoint(this.scene, cue, secondHitPoint, ghostBall, false))
                        {
                            continue;
                        }

                        // The angle is measured from the bounce point, because that is where the
                        // cue ball approaches the ghost position from.
                        var angle = AIHelper.GetAngleBetweenHitAndPocket(secondHitPoint, ghostBall, pocket);
                        if(angle < MinAngle)
                        {
                            continue;
                        }

                        // Distance sums all three legs: ball to pocket, bounce to ball, and cue to
                        // bounce.
                        int distance = AIHelper.GetDistance(ball.Position, pocket) + AIHelper.GetDistance(secondHitPoint, ball.Position) + AIHelper.GetDistance(secondHitPoint, cue.Position);

                        AIShot shot = this.CreateAIShot(ball, cushionHit.ContactPoint, angle, distance);
                        // The stored direction becomes the aim toward the mirrored point,
                        // overwriting whatever direction the shot was created with.
                        shot.Direction = direction.ToVector2i();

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

            // With MinAngle 95 and BadAngle 130, an angle of 112.5 gives angle01 = 17.5/85 ≈ 0.21
            // and goodAngleK = 0.5. At distance 3000, the rating is (0.6*0.5 + 0.4*0.21*0.5)*1000
            // ≈ 341.
            return (int)((0.6f * distancek + 0.4f * angle01 * goodAngleK) * 1000f);
        }
    }
}
