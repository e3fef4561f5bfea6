/*
 * Records what one skill shot earned: its id, a score and a boost, all settable and serialized
 * under their own names.
 */
using System;
using Drarorel.Serialization;


namespace Drarorel.Multiplayer.SkillShots
{
    [Serializable]
    public class SkillShotScore : Serializable
    {
        /// <summary>
        /// A short, the same type as the SkillShotTypes constants (1 to 17), so those ids can be
        /// stored here directly.
        /// </summary>
        private short skillShotID;
        private Int64 score;
        private Int64 boost;

        /// <summary>
        /// Leaves all three values at zero; the three-argument constructor sets them in one call.
        /// </summary>
        public SkillShotScore()
        {
        }

        public SkillShotScore(short skillShotID, Int64 score, Int64 boost)
        {
            this.skillShotID = skillShotID;
            this.score = score;
            this.boost = boost;
        }


        public short SkillShotID
        {
            get
            {
                return skillShotID;
            }
            set
            {
                this.skillShotID = value;
            }
        }

        public Int64 Score
        {
            get
            {
                return score;
            }
            set
            {
                this.score = value;
            }
        }

        public Int64 Boost
        {
            get
            {
                return boost;
            }
            set
            {
                this.boost = value;
            }
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {   
            // Reads each field with its own width (one Int16, then two Int64s) under the keys
            // Serialize writes. A mismatch in width or key on either side breaks the round trip.
            this.skillShotID = parser.ReadInt16("skillShotID");
            this.score       = parser.ReadInt64( "score" );
            this.boost       = parser.ReadInt64( "boost" );
        }
        
        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {         
            builder.Write("skillShotID", this.skillShotID);
            builder.Write("score",       this.score);
            builder.Write("boost",       this.boost);
        }
     }
}
