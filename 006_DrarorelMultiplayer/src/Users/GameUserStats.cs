/*
 * Holds a player's aggregate statistics: win rate, averages, counts, best results and winnings,
 * plus a nested BestScore. Every property is read-only, so only the constructor's defaults or
 * Deserialize can set a value. This class computes none of the values from the others.
 */
using System;
using Drarorel.Diagnostics;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class GameUserStats : Serializable
    {
        #region Properties

	//-----------------------------------------------------------------------------
        private float winPercentage;


	//-----------------------------------------------------------------------------
        public float WinPercentage
        {
            // Stored as sent; nothing here derives it from MatchesWon and MatchesPlayed, so it is
            // whatever value was serialized.
            get
            { return this.winPercentage; }
        }

	//-----------------------------------------------------------------------------
        private float avgBallStreak;


	//-----------------------------------------------------------------------------
        public float AvgBallStreak
        {
            // A float average, kept separately from the Int32 BestBallStrike below.
            get
            { return this.avgBallStreak; }
        }

	//-----------------------------------------------------------------------------
        private float avgScore;


	//-----------------------------------------------------------------------------
        public float AvgScore
        {
            get
            { return this.avgScore; }
        }

	//-----------------------------------------------------------------------------
        private BestScore bestScore;


	//-----------------------------------------------------------------------------
        public BestScore BestScore
        {
            // A default BestScore (score 0, DateTime.MinValue) from the constructor until
            // Deserialize replaces it.
            get
            { return this.bestScore; }
        }
        #endregion


	//-----------------------------------------------------------------------------
        private float avgStars;


	//-----------------------------------------------------------------------------
        public float AvgStars
        {
            get
            { return this.avgStars; }
        }

	//-----------------------------------------------------------------------------
        private Int32 ballsPotted;


	//-----------------------------------------------------------------------------
        public Int32 BallsPotted
        {
            get
            { return this.ballsPotted; }
        }

	//-----------------------------------------------------------------------------
        private Int32 matchesPlayed;


	//-----------------------------------------------------------------------------
        public Int32 MatchesPlayed
        {
            // No rule here ties this to MatchesWon or BallsPotted; each count is stored as it
            // arrives.
            get
            { return this.matchesPlayed; }
        }


	//-----------------------------------------------------------------------------
        private Int32 matchesWon;
	//-----------------------------------------------------------------------------
        public Int32 MatchesWon
        {
            // The constructor does not set this or any field below it, so they start at the
            // default 0 all the same.
            get
            { return this.matchesWon; }
        }

	//-----------------------------------------------------------------------------
        private Int32 bestBallStrike;
	//-----------------------------------------------------------------------------
        public Int32 BestBallStrike
        {
            get
            { return this.bestBallStrike; }
        }

	//-----------------------------------------------------------------------------
        private Int64 bestMatchXp;
	//-----------------------------------------------------------------------------
        public Int64 BestMatchXp
        {
            get
            { return this.bestMatchXp; }
        }

	//-----------------------------------------------------------------------------
        private Int64 clubValue;
	//-----------------------------------------------------------------------------
        public Int64 ClubValue
        {
            get
            { return this.clubValue; }
        }

	//-----------------------------------------------------------------------------
        private Int64 winningsCoins;
	//-----------------------------------------------------------------------------
        public Int64 WinningsCoins
        {
            // Coins and cash winnings are separate Int64 totals, each under its own key.
            get
            { return this.winningsCoins; }
        }

	//-----------------------------------------------------------------------------
        private Int64 winningsCash;
	//-----------------------------------------------------------------------------
        public Int64 WinningsCash
        {
            get
            { return this.winningsCash; }
        }

        //-----------------------------------------------------------------------------
        public GameUserStats()
        {
			// Only the first seven fields are set. The zeros match the defaults, so the assignment
			// that matters is the new BestScore, without which bestScore would be null.
			this.winPercentage = 0f;
			this.avgBallStreak = 0;
			this.avgScore = 0;
			this.bestScore = new BestScore();
			this.avgStars = 0;
			this.ballsPotted = 0;
			this.matchesPlayed = 0;
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {         
            // Writes the floats, the nested BestScore, the Int32 counts and the Int64 totals.
            // Deserialize reads every key here back with the matching width.
            builder.Write("winPercentage", this.winPercentage);
            builder.Write("avgBallStreak", this.avgBallStreak);
            builder.Write("avgScore",      this.avgScore);
            builder.Write("bestScore",     this.bestScore);
            builder.Write("avgStars",      this.avgStars);
            builder.Write("ballsPotted",   this.ballsPotted);
            builder.Write("matchesPlayed", this.matchesPlayed);
            builder.Write("matchesWon", this.matchesWon);
            builder.Write("bestBallStrike", this.bestBallStrike);
            builder.Write("bestMatchXp", this.bestMatchXp);
            builder.Write("clubValue", this.clubValue);
            builder.Write("winningsCoins", this.winningsCoins);
            builder.Write("winningsCash", this.winningsCash);
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {     
			// Uses ReadSingle for the four float fields, ReadInt32 for the counts and ReadInt64
			// for the totals. A wrong width or key breaks the round trip with Serialize.
			this.winPercentage = parser.ReadSingle( "winPercentage" );
			this.avgBallStreak = parser.ReadSingle( "avgBallStreak" );
			this.avgScore      = parser.ReadSingle( "avgScore" );
			// Replaces the constructor's default BestScore with the parsed one.
			this.bestScore     = parser.Read<BestScore>( "bestScore" );
			this.avgStars      = parser.ReadSingle( "avgStars" );
			this.ballsPotted   = parser.ReadInt32( "ballsPotted" );
			this.matchesPlayed = parser.ReadInt32( "matchesPlayed" );
			this.matchesWon = parser.ReadInt32( "matchesWon" );
			this.bestBallStrike = parser.ReadInt32( "bestBallStrike" );
			this.bestMatchXp = parser.ReadInt64( "bestMatchXp" );
			this.clubValue = parser.ReadInt64( "clubValue" );
			this.winningsCoins = parser.ReadInt64( "winningsCoins" );
			this.winningsCash = parser.ReadInt64( "winningsCash" );
        }
    }
}
