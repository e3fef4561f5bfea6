/*
 * Proposes one-cushion shots that only need the cue ball to reach a ball after a bounce, for cases
 * where any contact will do. For each ball, it tries all four cushions: it mirrors the ball's
 * centre across each one, aims at the image, and traces to the first cushion contact. A candidate
 * is kept when that cushion is axis-aligned and both legs of the bounce path are clear. There is
 * no angle check, and every shot gets the fixed rating 5.
 */
using Drarorel.Multiplayer.Simulation;
using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.colliders;
using System.Collections.Generic;

namespace Drarorel.DPPE.ai
{
    public class KickSimpleShotAICalculator : BaseShotAICalculator
    {
        public KickSimpleShotAICalculator()
        {
            this.shotType = ShotType.KickSimple;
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
                CushionPosition.Bottom,
                CushionPosition.Left,
                CushionPosition.Right
            };

            for (int i = 0; i < balls.Count; i++)
            {
                DPPEActor ball = balls[i];
                // The ball's own centre serves as the target point here, so no ghost-ball offset
                // is applied.
                var pocket = ball.Position;

                for (int k = 0; k < cushionPositions.Count; k++)
                {
                    Vector2Int hitPos = AIHelper.GetMirroredBallPosition(this.scene, cue, pocket, cushionPositions[k]);
                    Vector2Int direction = AIHelper.GetDirection(cue.Position, hitPos);

                    var cushionHit = AIHelper.GetClosestBallHitWithCushion(this.scene, cue, cue.Position, direction);

                    if (cushionHit == null)
                    {
                        continue;
                    }

                    Vector2Int normal = (cushionHit.Actor2.Collider as DPPELineCollider).Normal;
                    // Diagonal cushion segments are skipped because the mirrored aim only fits an
                    // axis-aligned cushion.
                    if (normal.X != 0 && normal.Y != 0)
                    {
                        continue;
                    }

                    Vector2Int secondHitPoint = cushionHit.ContactPoint;

                    if (!AIHelper.HasCleanWayToPoint(this.scene, cue, cue.Position, secondHitPoint, false))
                    {
                        continue;
                    }

                    if (!AIHelper.HasCleanWayToPoint(this.scene, cue, secondHitPoint, pocket, false))
                    {
                        continue;
                    }

                    // Distance counts only the two cue-ball legs, cue to bounce and bounce to
                    // ball.
                    int distance = AIHelper.GetDistance(secondHitPoint, ball.Position) + AIHelper.GetDistance(secondHitPoint, cue.Position);

                    // Angle is passed as 180 because no cut is involved. The direction is then
                    // overwritten with the aim toward the mirrored point, replacing the one set
                    // when the shot was created.
                    AIShot shot = this.CreateAIShot(ball, cushionHit.ContactPoint, 180, distance);
                    shot.Direction = direction.ToVector2i();

                    result.Add(shot);
                }
            }

            return result;
        }

        protected override int ComputeRating(float angle, int distance)
        {
            // Shot for super rare cases, like we have to make shot, whatever it wiil be
            return 5;
        }
    }
}
