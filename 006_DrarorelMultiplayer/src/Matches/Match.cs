/*
 * Holds a two-player match: the players, the turn bytes, the balls on a table, the result of the
 * last rules evaluation and per-match statistics. The parameterless constructor racks a new Table
 * and takes its balls, and BackupBalls keeps copies of them so that rules can restore positions.
 * Serialize and Deserialize carry only the match id, players, starting player, turn bytes and
 * balls. The game type, start time, accepted starts, end flag, winner, turn result and statistics
 * are not carried.
 */
using System;
using System.Linq;
using Drarorel.Collections;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Tables;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Matches
{
	// The game's global Ball component would hide the simulation ball here.
	using Ball = Drarorel.Multiplayer.Simulation.Ball;

	[Serializable]
	public class Match : Serializable
	{
		private string matchID;
		private GameType gameType;
		private DateTime startTime;
		private Collection<MatchPlayer> players;
		private Collection<long> acceptedStarts;
		private int requiredPlayers;
		private long startingPlayerID;
		private bool hasEnded;
        private Ball[] balls;
        private Table table;
        private Ball[] previousBallsState;
        public MatchPlayer Winner;

	    public Rules.RulesResult TurnResult;

        public byte OnTurn;
        public byte OnWait;

	    // per match statistics
        public int ShotCount;
        public int BallCollisionCount;
        public int BallSunkCount;
        public int CushionCollisionCount;
        public int CueCushionCollisionCount;
        public bool IsCushionHitFirst;
        public int FirstHitBallID;

        public Collection<Ball> TurnPocketedBalls;

        #region Constructors

        /// <summary>
        /// Sets the defaults that the other constructor depends on through this(): a UTC start
        /// time, an empty player collection sized for two, two required players, and a fresh table
        /// whose Balls becomes the ball array.
        /// </summary>
        public Match()
		{
			startTime = DateTime.UtcNow;
			players = new Collection<MatchPlayer>(2);
			acceptedStarts = new Collection<long>();
		    requiredPlayers = 2;
            table = new Table();
            balls = table.Balls;
		    HasEnded = false;
		}

        public Match(GameType gameType, string matchID) : this()
        {
            this.gameType = gameType;
            this.matchID = matchID;
        }

        #endregion
        #region Properties

        public string MatchID
		{
			get { return matchID; }
		}

		public GameType GameType
		{
			get { return gameType; }
			set { gameType = value; }
		}

		public DateTime StartTime
		{
			get { return startTime; }
		}

		public Collection<MatchPlayer> Players
		{
			get { return players; }
			set { players = value; }
		}

		public Collection<long> AcceptedStarts
		{
			get { return acceptedStarts; }
		}

		public int RequiredPlayers
		{
			// Fixed at 2 by the constructor, and there is no setter.
			get { return requiredPlayers; }
		}

		public long StartingPlayerID
		{
			get { return startingPlayerID; }
			set { startingPlayerID = value; }
		}

		public bool HasEnded
		{
			get { return hasEnded; }
			set { hasEnded = value; }
		}

        public Ball[] Balls
        {
            get
            {
                return balls;
            }
            set
            {
                balls = value;
            }
        }

        /// <summary>
        /// The table the balls were racked on; its size bounds where a returned ball may be placed.
        /// </summary>
        public Table Table
        {
            get { return table; }
        }

        /// <summary>
        /// The balls as they stood before the last evaluated shot (see BackupBalls).
        /// </summary>
        public Ball[] PreviousBallsState
        {
            get { return previousBallsState; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Keeps a copy of every ball (position, type, state and pocket) before the rules change
        /// them, so a rule can put a ball back where it stood.
        /// </summary>
        public void BackupBalls()
        {
            // With no balls there is nothing to copy. The previous state is then cleared rather
            // than left over from an older shot.
            if (balls == null)
            {
                previousBallsState = null;
                return;
            }

            // A new array is made on each call, so later replacing entries of balls does not
            // change the slots of the backup.
            previousBallsState = new Ball[balls.Length];
            for (int i = 0; i < balls.Length; i++)
                previousBallsState[i] = Rules.RulesHelper.Copy(balls[i]);
        }

        /// <summary>
        /// Enumerable.First throws InvalidOperationException when no player has this user ID, so
        /// callers must pass the ID of a player in this match.
        /// </summary>
        public MatchPlayer GetPlayerByID(long userID)
		{
			return players.First (p => p.UserID == userID);
		}

        public override void Serialize (Builder builder)
		{
		    // Keys and order must match Deserialize. Fields not written here are not sent.
		    builder.Write("matchID", matchID);
            builder.Write("players", players);
			builder.Write ("startingPlayerID", startingPlayerID);
		    builder.Write("onTurn", OnTurn);
		    builder.Write("onWait", OnWait);
            builder.Write("balls", balls);
		}

		public override void Deserialize (Parser parser)
		{
            matchID = parser.ReadString("matchID", false);
		    players = parser.ReadCollection<MatchPlayer>("players");
			startingPlayerID = parser.ReadInt64 ("startingPlayerID");
		    OnTurn = parser.ReadByte("onTurn");
		    OnWait = parser.ReadByte("onWait");
            // After this, balls is the parsed array, no longer the one taken from table in the
            // constructor.
            balls = parser.ReadArray<Ball>("balls");
		}

        #endregion
    }
}
