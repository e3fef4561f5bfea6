/*
 * Holds one player's state in a match: user, stage, state and status, cue, score, stars, frame-won
 * score, balls potted and turn count. All of these go through Serialize and Deserialize. The
 * public fields for ball group, game phase, sink counts and selected pocket are not serialized,
 * and neither is ScoreBase, so they exist only on the instance that sets them.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.SkillShots;
using Drarorel.Multiplayer.Tables;
using Drarorel.Serialization;
using Drarorel.Multiplayer.Simulation;

namespace Drarorel.Multiplayer.Matches
{
	[Serializable]
	public class MatchPlayer : Serializable
	{
		private long userID;
		private short stageID;		
		private MatchPlayerState state;
		private MatchPlayerStatus status;
        private Cue cue;
		private long score;
	    private short stars;
		private SkillShotScore frameWonScore;
		private int ballsPotted;
		private int turnCount;
		
	    // per-user/frame stats
        public BallTypes BallType;
        /// <summary>
        /// The group the player was on when the current shot started (set by ShotStart); BallType
        /// may change during the shot.
        /// </summary>
        public BallTypes PlayedBallType;
        public int CurrentGamePhase;

        public int BallSunkCount;
        public int PocketedBallsInRow;

        /// <summary>
        /// Starts at -1 instead of the default 0. Like the other public fields here, it is not
        /// serialized.
        /// </summary>
        public int SelectedPocket = -1;

        public MatchPlayer()
		{}

		public long UserID
		{
			get { return userID; }
			set { userID = value; }
		}

		public short StageID
		{
			get { return stageID; }
			set { stageID = value; }
		}

		public MatchPlayerState State
		{
			get { return state; }
			set { state = value; }
		}

		public MatchPlayerStatus Status
		{
			get { return status; }
			set { status = value; }
		}

        public Cue Cue
		{
		    get { return cue; }
		    set { cue = value; }
		}

		public long Score
		{
			get { return score; }
			set { score = value; }
		}

        public long ScoreBase { get; set; }

        public short Stars
		{
            get{return stars;}
            set{stars = value;}
        }

		public SkillShotScore FrameWonScore
		{
			get { return frameWonScore; }
			set { frameWonScore = value; }
		}

		public int BallsPotted
		{
			get { return ballsPotted; }
			set { ballsPotted = value; }
		}

		public int TurnCount
		{
			get { return turnCount; }
			set { turnCount = value; }
		}


		public override void Serialize (Builder builder)
		{
			builder.Write ("userID", userID);
			builder.Write ("stageID", stageID);
			builder.Write ("state", state);
			builder.Write ("status", status);
            // The cue is written as a nested product and read back with Read<Cue>.
            builder.Write("cue", cue);
			builder.Write ("score", score);
		    builder.Write("stars", stars);
			builder.Write ("frameWonScore", frameWonScore);
			builder.Write ("ballsPotted", ballsPotted);
			builder.Write ("turnCount", turnCount);
		}

		public override void Deserialize (Parser parser)
		{
			userID = parser.ReadInt64 ("userID");
			stageID = parser.ReadInt16 ("stageID");
			// Enums are read as objects and cast back to their own types, so the keys must match
			// the ones Serialize writes.
			state = (MatchPlayerState)parser.ReadEnum (typeof(MatchPlayerState), "state");
			status = (MatchPlayerStatus)parser.ReadEnum (typeof(MatchPlayerStatus), "status");
			cue = parser.Read<Cue>("cue");
			score = parser.ReadInt64 ("score");
		    stars = parser.ReadInt16("stars");
			frameWonScore = parser.Read<SkillShotScore> ("frameWonScore");
			ballsPotted = parser.ReadInt32 ("ballsPotted");
			turnCount = parser.ReadInt32 ("turnCount");
		}
	}
}
