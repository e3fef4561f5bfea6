/*
 * Extends UserModel with a player's game profile: avatar, experience, level, rank, stars, club,
 * statistics, active cue, attractivity and free coins state. The constructor gives each nested
 * object a fresh instance and starts the level at 1. Serialize writes the base fields first and
 * then these, and Deserialize reads them back the same way.
 */
using System;
using Drarorel.Multiplayer.Clubs;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Gambling;

namespace Drarorel.Multiplayer.Users
{
    public class GameUser : UserModel
    {
///////////////////////////////////////////////////////////////////////////////
///     GameAvatar

		//-----------------------------------------------------------------------------
        private PoolAvatar gameAvatar;

		//-----------------------------------------------------------------------------
        public PoolAvatar GameAvatar
        {
            get
            { return this.gameAvatar; }
            // Assigning null stores a new default PoolAvatar instead, so this property never holds
            // null after a set. Deserialize assigns the field directly and skips this
            // substitution.
            set
            { this.gameAvatar = value != null ? value : new PoolAvatar(); }
        }

///////////////////////////////////////////////////////////////////////////////
///     Experience

		//-----------------------------------------------------------------------------
        private Int64 experience;

		//-----------------------------------------------------------------------------
        public Int64 Experience
        {
            get
            { return this.experience; }
            set
            { this.experience = value; }
        }



///////////////////////////////////////////////////////////////////////////////
///     Level

		//-----------------------------------------------------------------------------
        private int level;

		//-----------------------------------------------------------------------------
        public int Level
        {
            // Starts at 1 in the constructor, while the counters around it start at 0.
            get
            { return this.level; }
            set
            { this.level = value; }
        }



///////////////////////////////////////////////////////////////////////////////
///     Rank

		//-----------------------------------------------------------------------------
        private short rank;

		//-----------------------------------------------------------------------------
        public short Rank
        {
            // The constructor does not set rank, stars or activeCueID, so a new user has 0 for
            // each until they are assigned or deserialized.
            get
            { return this.rank; }
            set
            { this.rank = value; }
        }



///////////////////////////////////////////////////////////////////////////////
///     Stars

		//-----------------------------------------------------------------------------
        private int stars;

		//-----------------------------------------------------------------------------
        /// <summary>
        /// The star points the user holds (the minigames' entry currency).
        /// </summary>
        public int Stars
        {
            get
            { return this.stars; }
            set
            { this.stars = value; }
        }



///////////////////////////////////////////////////////////////////////////////
///     Club

		//-----------------------------------------------------------------------------
        private ClubSetup club;

		//-----------------------------------------------------------------------------
        public ClubSetup Club
        {
            // There is no setter: the constructor supplies a new ClubSetup, and only Deserialize
            // replaces it.
            get
            { return this.club; }
        }



///////////////////////////////////////////////////////////////////////////////
///     Stats

		//-----------------------------------------------------------------------------
        private GameUserStats stats;

		//-----------------------------------------------------------------------------
        public GameUserStats Stats
        {
            get
            { return this.stats; }
            set
            { this.stats = value; }
        }

///////////////////////////////////////////////////////////////////////////////
///     ActiveCueID

        //-----------------------------------------------------------------------------
        private Int64 activeCueID;

        //-----------------------------------------------------------------------------
        public Int64 ActiveCueID
        {
            // An Int64 id carried as given; nothing here checks it against a list of cues.
            get
            { return this.activeCueID; }
            set
            { this.activeCueID = value; }
        }



///////////////////////////////////////////////////////////////////////////////
///     Attractivity

        //-----------------------------------------------------------------------------
        private Int64 attractivity;

        //-----------------------------------------------------------------------------
        public Int64 Attractivity
        {
            get
            { return this.attractivity; }
            set
            { this.attractivity = value; }
        }
		///////////////////////////////////////////////////////////////////////////////
		///     FreeCoinsState

		//-----------------------------------------------------------------------------
		private FreeCoinsState freeCoinsState;

		//-----------------------------------------------------------------------------
		public FreeCoinsState FreeCoinsState
		{
			get
			{ return this.freeCoinsState; }
			set
			{ this.freeCoinsState = value; }
		}


        //-----------------------------------------------------------------------------
        public GameUser()
        {
            // Each nested object gets its own instance, so a fresh user has no null nested values.
            // The GameUserStats created here in turn holds a default BestScore.
            this.gameAvatar    = new PoolAvatar();
            this.experience    = 0;
            this.level         = 1;
            this.club          = new ClubSetup();
            this.stats         = new GameUserStats();
            this.attractivity  = 0;
			this.freeCoinsState = new FreeCoinsState();
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {  
            // The base class writes its fields first, into the same builder.
            base.Serialize( builder );

            builder.Write("gameAvatar",    this.gameAvatar);
            builder.Write("experience",    this.experience);
            builder.Write("level",         this.level);
            builder.Write("rank",          this.rank);
            builder.Write("stars",         this.stars);
            builder.Write("club",          this.club);
            builder.Write("stats",         this.stats);
            builder.Write("activeCueID",   this.activeCueID);
            builder.Write("attractivity",  this.attractivity);
			builder.Write("freeCoinsState", this.freeCoinsState);
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {     
            // Reads mirror Serialize key for key: the base first, then each field with the reader
            // of its own width (Int64 for experience, Int32 for level, Int16 for rank).
            base.Deserialize( parser );

            this.gameAvatar   = parser.Read<PoolAvatar>( "gameAvatar" );
            this.experience   = parser.ReadInt64( "experience" );
            this.level        = parser.ReadInt32( "level" );
            this.rank         = parser.ReadInt16( "rank" );
            this.stars        = parser.ReadInt32( "stars" );
            this.club         = parser.Read<ClubSetup>( "club" );
            this.stats        = parser.Read<GameUserStats>( "stats" );
            this.activeCueID  = parser.ReadInt64( "activeCueID" );
            this.attractivity = parser.ReadInt64( "attractivity" );
			// Replaces the instances the constructor made, so a deserialized user holds the parsed
			// objects in their place.
			this.freeCoinsState = parser.Read<FreeCoinsState>( "freeCoinsState" );
        }
    }
}
