/*
 * Stores a best score together with the cue it was made with and when it was made; nothing changes
 * it after construction except Deserialize.
 */
using System;
using Drarorel.Diagnostics;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class BestScore : Serializable
    {
        private Int16 cueID;
        private Int64 score;
        private DateTime time;

        /// <summary>
        /// Represents no recorded score as score 0, cue 0 and DateTime.MinValue, so a new
        /// GameUserStats has a BestScore to write.
        /// </summary>
        public BestScore()
        {
            this.score  = 0;
            this.time  = DateTime.MinValue;
            this.cueID = 0;
        }

        public BestScore(Int16 cueID, DateTime time, Int64 score)
        {
            this.score  = score;
            this.time   = time;
            this.cueID  = cueID;
        }

        //-----------------------------------------------------------------------------
        public Int16 CueID
        {
            get
            { return this.cueID; }
        }


        //-----------------------------------------------------------------------------
        public DateTime Time
        {
            get
            { return this.time; }
        }

        //-----------------------------------------------------------------------------
        public Int64 Score
        {
            get
            { return this.score; }
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {         
        
            builder.Write("cueID", this.cueID);
            // The time is written as a DateTime and read back with ReadDateTime. All three keys
            // have to match Deserialize.
            builder.Write("time",  this.time);
            builder.Write("score", this.score);
        }
        
        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {     
            this.cueID = parser.ReadInt16( "cueID" );
            this.time  = parser.ReadDateTime( "time" );
            this.score = parser.ReadInt64( "score" );
        }
    }
}
