/*
 * Candidate shot built by the calculators and later adjusted by AIPlayer, which rescales Rating
 * and rotates Direction. Rating and Difficulty use the same thousand-based scale as the profile
 * threshold.
 */
using Drarorel.DPPE.scene;
using Drarorel.Multiplayer.Maths;
using UnityEngine;

using Drarorel.DPPE.math;


namespace Drarorel.DPPE.ai
{
	public class AIShot
	{
		public int Force;
	    public int Rating = 0;
        public int Difficulty = 0;
		
        /// <summary>
        /// When false, AIPlayer leaves Direction unchanged whatever the accuracy.
        /// </summary>
        public bool InfluencedByAccuracy = true;
		public ShotType ExpectedType = ShotType.None;
		public DPPEActor ExpectedBallToHit = null;
	    public Vector2Int TargetPosition;
	    public Vector2i Direction
		{
			get; set;
		}


        /// <summary>
        /// Holder for force constants in engine units; ConvertToUnityWorld multiplies by 0.001, so
        /// MAX 5000 becomes 5.0.
        /// </summary>
        public abstract class Forces
        {
            public const float CONVERSION_FACTOR = 0.001f;
            public const int MAX = 5000;
            public const int BASE = 4500;
            public const int SIMPLE = 3000;

	        public static float ConvertToUnityWorld(int force)
	        {
		        return force * CONVERSION_FACTOR;
	        }
        }
        
        public AIShot(ShotType expectedShotType = ShotType.None, DPPEActor expectedBallToHit = null, bool influencedByAccuracy = true)
		{
			this.ExpectedType = expectedShotType;
			this.ExpectedBallToHit = expectedBallToHit;
			this.InfluencedByAccuracy = influencedByAccuracy;
		}

        /// <summary>
        /// Chains to the first constructor, then stores the point the cue ball is sent to, which
        /// AccuracyModifier measures aim distance against.
        /// </summary>
        public AIShot(ShotType expectedShotType, DPPEActor expectedBallToHit, Vector2Int targetPosition, bool influencedByAccuracy = true) : this(expectedShotType, expectedBallToHit, influencedByAccuracy)
	    {
	        TargetPosition = targetPosition;
	    }

	    /// <summary>
	    /// Multi-line debug text. The ball line appears only when a ball is set, and a null
	    /// Direction prints Empty.
	    /// </summary>
	    public override string ToString()
		{
			string res = string.Empty;
			if (ExpectedBallToHit != null)
			{
				res += "ExpectedBallToHit: ID = " + BallUtil.GetBallTypeByID(ExpectedBallToHit.ID) + " position = " + ExpectedBallToHit.Position +
				       "\n ";
			}
			res += "ExpectedType : " + ExpectedType + 
			       "\n Rating : " + Rating + 
                    "\n dificulty : " + Difficulty + 
			       "\n force : " + Force +  
			      "\n direction : " + (Direction != null ? Direction.X + ", " + Direction.Y : " Empty");
			return res;
		}
    }
}
