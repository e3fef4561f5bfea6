/*
 * Generates one-cushion bank shots for every combination of ball, pocket and cushion. For each
 * one, the pocket target is pulled in by a ball radius and the ball is mirrored across the
 * cushion; the first hit along that line must be an axis-aligned cushion. The shot is kept only if
 * the cut angle is wide enough, a horizontal pocket is entered at a shallow enough angle, and all
 * three path legs are clear.
 */
using System.Collections.Generic;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.colliders;

using Drarorel.DPPE.scene;
using Drarorel.DPPE.math;
using Drarorel.Multiplayer.Simulation;
using UnityEngine;
using Drarorel.Multiplayer.Maths;

namespace Drarorel.DPPE.ai
{
	public class BankShotAICalculator : BaseShotAICalculator
	{
	    /// <summary>
	    /// Largest angle allowed at horizontal pockets between the cushion contact, the pocket
	    /// target and the table origin.
	    /// </summary>
	    private const float HORISONTAL_POCKET_BAD_ANGLE = 45f;
		
	    
	    public BankShotAICalculator()
		{
			shotType = ShotType.Bank;
		}

		protected override float MinAngle
		{
			get { return 95; }
		}

        protected override float BadAngle
        {
            get { return 130; }
        }

        public override List<AIShot> ComputeShot (DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
		{
			base.ComputeShot (s, balls, pockets, cue);
			var shots = new List<AIShot>();

			var cushions = new List<CushionPosition>
			{
				CushionPosition.Top,
				CushionPosition.Bottom,
				CushionPosition.Left, 
				CushionPosition.Right,
			};
			
			for (int i = 0; i < balls.Count; ++i)
			{
				for (int j = 0; j < pockets.Count; ++j)
				{
				    var actor = balls [i];
                    var pocket = pockets [j];
				    foreach (var cushion in cushions)
				    {
				        // Skips banks off the cushion the pocket itself sits on.
				        if (DoesPocketBelongToCusion(pocket, cushion))
                            continue;

				        var shot = GetShot(actor, pocket, cushion);
                        if (shot != null)
				            shots.Add(shot);

				    }
				}
			}

			return shots;
		}

	    /// <summary>
	    /// Decides by the sign of the pocket's coordinates. A pocket at positive X and Y sits on
	    /// Top and Right, so only Bottom and Left banks are tried for it. A pocket with X zero
	    /// belongs to neither side cushion. Unknown cushions are always skipped.
	    /// </summary>
	    private bool DoesPocketBelongToCusion(AIPocket pocket, CushionPosition cushion)
	    {
	        switch (cushion)
	        {
                case CushionPosition.Top:
                    return pocket.Position.Y > 0;
                case CushionPosition.Bottom:
                    return pocket.Position.Y < 0;
                case CushionPosition.Left:
                    return pocket.Position.X < 0;
                case CushionPosition.Right:
                    return pocket.Position.X > 0;
                default:
                    return true;
	        }

	    }

	    private AIShot GetShot(DPPEActor ball, AIPocket AIpocket, CushionPosition cp)
	    {
	        var pocket = TweakPocket(AIpocket, ball);

	        // A zero result is treated as no mirror position found.
	        var reflectedBall = AIHelper.GetMirroredBallPosition(scene, ball, pocket, cp);
	        if (reflectedBall == Vector2Int.Zero)
	        {
	            return null;
	        }

	        var direction = AIHelper.GetDirection(ball.Position, reflectedBall);
	        var ballHit = AIHelper.GetClosestBallHitWithCushion(scene, ball, ball.Position, direction);

            if (ballHit == null)
	            return null;

	        //Cushion collision is only for line colliders
	        var normal = (ballHit.Actor2.Collider as DPPELineCollider).Normal;

	        // Rejects cushion segments whose normal is not axis-aligned.
	        if (normal.X != 0 && normal.Y != 0)
	            return null;

	        var pos = AIHelper.GetBallHitPositionToPocket(ball.Position, ballHit.ContactPoint);

	        var angle = AIHelper.GetAngleBetweenHitAndPocket(cue.Position, pos, ballHit.ContactPoint);

	        // Cut angles under BadAngle, 130 here, are rejected, so ComputeRating's
	        // reduced-quality branch is never reached from this path.
	        if (angle < BadAngle)
	            return null;

	        if (AIpocket.Type == AIPocket.PocketType.Horisontal)
	        {
	            angle = AIHelper.GetAngleBetweenHitAndPocket(ballHit.ContactPoint, pocket, Vector2Int.Zero);
	            if (angle > HORISONTAL_POCKET_BAD_ANGLE)
	            {
	                return null;
	            }
	        }

            if (!AIHelper.HasCleanWayToPoint(scene, ball, ball.Position, ballHit.ContactPoint)
                || !AIHelper.HasCleanWayToPoint(scene, cue, cue.Position, pos)
                || !AIHelper.HasCleanWayToPoint(scene, ball, ballHit.ContactPoint, pocket))
            {
	            return null;
	        }
            
	        // The distance used for rating is the whole travel: cue to ball, ball to cushion, and
	        // cushion to pocket.
	        var distance = AIHelper.GetDistance(ball.Position, cue.Position) + AIHelper.GetDistance(ball.Position, ballHit.ContactPoint) + AIHelper.GetDistance(ballHit.ContactPoint, pocket);
	        return CreateAIShot(ball, pos, angle, distance);
	    }

	    /// <summary>
	    /// Moves each nonzero coordinate one ball radius towards zero: pocket (10000, 5000) with
	    /// radius 300 becomes (9700, 4700). A zero coordinate stays as it is.
	    /// </summary>
	    private Vector2Int TweakPocket(AIPocket pocket, DPPEActor ball)
	    {
	        var offset = 1 * (ball.Collider as DPPECircleCollider).Radius;

            Vector2Int pos = pocket.Position;
	        Vector2Int newPocket = new Vector2Int(pos.X - System.Math.Sign(pos.X) * offset, 
	            pos.Y - System.Math.Sign(pos.Y) * offset);
	        
            return newPocket;
        }

        /// <summary>
        /// Angle 160 at distance 6000 gives an angle quality of 65/85, about 0.765, and a distance
        /// quality of 0.25, so (0.15 + 0.306) * 1000 truncates to 455. Distances up to 1500 get
        /// full distance quality.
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

            return (int)((0.6 * distanceQuality + 0.4 * angleQuality * angleIQuality) * 1000);
        }
	}
}
