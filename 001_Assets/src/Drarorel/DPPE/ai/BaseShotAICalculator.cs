/*
 * Shared base for the shot calculators. Subclasses call the base ComputeShot first to store the
 * scene, balls, pockets and cue. They then build shots through CreateAIShot, which fills Rating,
 * Difficulty, Force and Direction using the overridable angle and rating hooks.
 */
using System.Collections.Generic;

using UnityEngine;
using Drarorel.DPPE.collisions;
using Drarorel.DPPE.math;

using Drarorel.DPPE.scene;
using Drarorel.DPPE.colliders;

namespace Drarorel.DPPE.ai
{
	public class BaseShotAICalculator
	{
		protected const float MEDIUM_DIST = 5000f;
		protected const float LONG_DIST = 11000f;
		protected List<DPPEActor> balls;
	    protected List<AIPocket> pockets;
		protected DPPEActor cue;
		protected DPPEScene scene;
		
		protected ShotType shotType;

		public BaseShotAICalculator()
		{
			shotType = ShotType.None;
		}

		protected virtual float MinAngle
		{
			get { return 105; }
		}

        protected virtual float BadAngle
        {
            get { return 115; }
        }

        /// <summary>
        /// Only stores the context used by CreateAIShot and the helpers, then returns null.
        /// </summary>
        public virtual List<AIShot> ComputeShot (DPPEScene s, List<DPPEActor> balls, List<AIPocket> pockets, DPPEActor cue)
		{
		    this.balls = balls;
		    this.pockets = pockets;
		    this.cue = cue;
			this.scene = s;
			return null;
		}

		protected virtual AIShot CreateAIShot(DPPEActor targetBall, Vector2Int expectedHitPosition, float shootingAngle, int distance)
		{
            AIShot shot = new AIShot(shotType, targetBall, expectedHitPosition);
            shot.Rating = ComputeRating(shootingAngle, distance);
		    // Difficulty comes from the shot type alone, not from distances.
		    shot.Difficulty = BaseDifficultyForShotType(shotType);
            shot.Force = GetForce(shootingAngle, distance);
            shot.Direction = AIHelper.GetDirection(cue.Position, expectedHitPosition).ToVector2i();
            return shot;
		}

	    protected virtual int ComputeRating(float angle, int distance)
	    {
	        return 0;
	    }

        /// <summary>
        /// Adds distance penalties: a cue distance over 11000 adds 150 and over 5000 adds 100; a
        /// pocket distance over 11000 adds 350 and over 5000 adds 150. Cue 6000 and pocket 12000
        /// give 450 over the base.
        /// </summary>
        protected virtual int ComputeDificulty(DPPEActor ball, int distanceToPocket)
        {
            int difficulty = BaseDifficultyForShotType();

            var distanceToCue = AIHelper.GetDistance(ball.Position, cue.Position);
            if (distanceToCue > LONG_DIST)
            {
                difficulty += 150;
            }
            else if (distanceToCue > MEDIUM_DIST)
            {
                difficulty += 100;
            }

            if (distanceToPocket > LONG_DIST)
            {
                difficulty += 350;
            }
            else if (distanceToPocket > MEDIUM_DIST)
            {
                difficulty += 150;
            }

            return difficulty;
        }
        
		/// <summary>
		/// Values share the thousand scale of AIProfile.ShotsDifficulty; unlisted types get 0.
		/// </summary>
		public static int BaseDifficultyForShotType(ShotType shotType = ShotType.None)
		{
			switch (shotType)
			{
                case ShotType.KickSimple:
                    return 1100;

				case ShotType.FaulWrongBall:
				case ShotType.DirectSimple:
					return 1000;
					
				case ShotType.Kick:
					return 450;
				                        
				case ShotType.Bank:
				case ShotType.Combo:
                    return 400;

				case ShotType.Break:
					return 100;

                case ShotType.BreakBallCluster:
                    return 50;

                case ShotType.FailToPocketLastBall:
				default:
					return 0;
			}
		}

		/// <summary>
		/// Angles outside 0 to 180 or a negative distance return MAX. Otherwise the distance plays
		/// no part: the multiplier on BASE runs from 10 at MinAngle down to 1 at BadAngle and
		/// above. With the default angles, 115 gives a multiplier of 1 and a force of 4500.
		/// </summary>
		protected virtual int GetForce(float angle, int distance)
		{
			if (angle > 180 || angle < 0 || distance < 0)
			{
				return AIShot.Forces.MAX;
			}

			float coeff = 1.0f;
			if (angle < BadAngle)
			{
				coeff += 9.0f * (1 - (angle - MinAngle) / (BadAngle - MinAngle));
			}

            float ret = AIShot.Forces.BASE * coeff;
			return (int) ret;
		}
		
		protected float Clamp01(float f)
		{
			if (f < 0)
				f = 0;
			if (f > 1)
				f = 1;
			
			return f;
		}
	}
}
