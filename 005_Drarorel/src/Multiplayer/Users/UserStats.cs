/*
 * Accumulates a user's duel counts, winnings, best score and coin totals, with nested types for
 * coin sums, a timed score and a list of scores. SetChanges applies deltas to these counters. It
 * stores the first score or replaces the best score when the new one compares higher after ToReal.
 * The static CanByNegative switch decides whether negative winnings changes are accepted.
 * Serialization writes the counters and best score, and writes coin totals only when the builder's
 * coinsStats parameter is true.
 */
using Drarorel.Collections;
using Drarorel.Principal;
using Drarorel.Runtime;
using Drarorel.Serialization;
using Drarorel.Utilities;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;

namespace Drarorel.Multiplayer.Users
{
	[Serializable]
	public class UserStats : Serializable
	{
		/// <summary>
		/// User stats whether it can have negative values.
		/// </summary>
		/// <remarks>
		/// This value may override by application settings.
		/// </remarks>
		public static bool CanByNegative = false;

		#region Members

		/// <summary>
		/// Set only by constructors and not serialized, so a deserialized instance has index 0.
		/// </summary>
		[NonSerialized]
		protected readonly int index;
		protected int duels;
		protected int duelWon;
		protected int duelDraw;
		protected int duelLost;
		protected long winnings;
		protected Score bestScore;
		protected Coins coinsStats;
		protected Scores scores;

		#endregion Members

		#region Properties

		public int Index
		{ get { return this.index; } }

		public int Duels
		{
			get { return this.duels; }
			set { this.duels = value; }
		}

		public int DuelWon
		{
			get { return this.duelWon; }
			set { this.duelWon = value; }
		}

		public int DuelDraw
		{
			get { return this.duelDraw; }
			set { this.duelDraw = value; }
		}

		public int DuelLost
		{
			get { return this.duelLost; }
			set { this.duelLost = value; }
		}

		public long Winnings
		{
			get { return this.winnings; }
			set { this.winnings = value; }
		}

		public Score BestScore
		{ get { return this.bestScore; } }

		/// <summary>
		/// NaN means no best score yet; SetChanges uses this to store the first score it receives.
		/// </summary>
		public double BestScoreValue
		{ get { return this.bestScore == null ? Double.NaN : this.bestScore.Value; } }

		/// <summary>
		/// Created on first access, so SetChanges can add coins without a null check, while the
		/// field itself may stay null.
		/// </summary>
		public Coins CoinsStats
		{ get { return this.coinsStats ?? (this.coinsStats = new Coins()); } }

		#endregion Properties

		#region CTRs

		public UserStats()
		{ }

		public UserStats(int index)
		{
			this.index = index;
		}

		public UserStats(int index, int duels, int duelWon, int duelDraw, int duelLost, long winnings, Score score, Coins coins)
		{
			this.index = index;
			this.duels = duels;
			this.duelWon = duelWon;
			this.duelDraw = duelDraw;
			this.duelLost = duelLost;
			this.winnings = winnings;
			this.bestScore = score;
			this.coinsStats = coins;
		}

		/// <summary>
		/// The best score and coin totals are cloned into new objects, so later changes to either
		/// instance leave the other's unchanged.
		/// </summary>
		public UserStats(UserStats stats)
		{
			this.index = stats.index;
			this.duels = stats.duels;
			this.duelWon = stats.duelWon;
			this.duelDraw = stats.duelDraw;
			this.duelLost = stats.duelLost;
			this.winnings = stats.winnings;
			this.bestScore = stats.bestScore == null ? null : new Score( stats.bestScore );
			this.coinsStats = stats.coinsStats == null ? null : new Coins( stats.coinsStats );
		}

		#endregion CTRs

		#region Methods

		/// <summary>
		///	Sets changes to the user stats.
		/// </summary>
		/// <param name="winnings">Winnings change.</param>
		/// <param name="coins">Coins change (minus is lost, plus is won).</param>
		/// <param name="duels">Duels change.</param>
		///	<param name="duelWon">Duel won change.</param>
		///	<param name="duelLost">Duel lost change.</param>
		///	<param name="duelDraw">Duel draw change.</param>
		///	<param name="score">Score.</param>
		///	<param name="setBestScore">Determines whether to set a best score.</param>
		///	<exception cref="ArgumentOutOfRangeException">When user stats setting disables negative values.</exception>
		public void SetChanges(long winnings, long coins, int duels, int duelWon, int duelLost, int duelDraw, double score, bool setBestScore = true)
		{
			// Checked before anything is applied, so a refused negative winnings change leaves the
			// stats untouched.
			if ( winnings < 0 && !UserStats.CanByNegative )
				throw new ArgumentOutOfRangeException( "winningsChange" );

			this.winnings += winnings;

			// The sign picks the bucket: coins -30 adds 30 to Lost, coins 50 adds 50 to Won, and 0
			// touches neither, so CoinsStats is not created.
			if ( coins != 0 )
				if ( coins > 0 )
					this.CoinsStats.Won += coins;
				else
					this.CoinsStats.Lost += Math.Abs( coins );
			// Duel deltas are added without a sign check, so negative values lower the counters.
			this.duels += duels;
			this.duelWon += duelWon;
			this.duelLost += duelLost;
			this.duelDraw += duelDraw;

			// A NaN score or a false setBestScore leaves the best score alone. Otherwise the first
			// score is stored directly, and later a new Score stamped with UtcNow replaces it only
			// when the stored value's ToReal is below the new one's.
			if ( setBestScore && !Double.IsNaN( score ) )
			{
				if ( Double.IsNaN( this.BestScoreValue ) )
					this.bestScore = new Score( DateTime.UtcNow, score );
				if ( this.BestScoreValue.ToReal() < score.ToReal() )
					this.bestScore = new Score( DateTime.UtcNow, score );
			}
		}

		/// <summary>
		/// Creates and prepare custom user stats container.
		/// </summary>
		/// <param name="scores">User stats container.</param>
		protected virtual void CreateScores(CustomList scores = null)
		{
			this.scores = new Scores();
		}

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write( "duels", this.duels );
			builder.Write( "duelWon", this.duelWon );
			builder.Write( "duelDraw", this.duelDraw );
			builder.Write( "duelLost", this.duelLost );
			builder.Write( "winnings", this.winnings );
			builder.Write( "bestScore", this.bestScore );
			// Writes null in place of the coin totals unless the builder's coinsStats parameter is
			// true.
			builder.Write( "coinsStats", builder.Param_GetValue<bool>( "coinsStats", false ) ? this.coinsStats : null );
		}

		public override void Deserialize(Parser parser)
		{
			this.duels = parser.ReadInt32( "duels" );
			this.duelWon = parser.ReadInt32( "duelWon" );
			this.duelDraw = parser.ReadInt32( "duelDraw" );
			this.duelLost = parser.ReadInt32( "duelLost" );
			this.winnings = parser.ReadInt64( "winnings" );
			this.bestScore = parser.Read<Score>( "bestScore" );
			// May read back null; the CoinsStats property recreates it on demand.
			this.coinsStats = parser.Read<Coins>( "coinsStats" );
		}

		#endregion ISerializable Members

		#endregion Methods

		#region Nested Types

		/// <summary>
		/// Running totals of coins won and lost; SetChanges adds to each only as a positive amount.
		/// </summary>
		[Serializable]
		public class Coins : Serializable
		{
			#region Members

			protected long won;
			protected long lost;

			#endregion Members

			public Coins()
			{ }

			public Coins(long won, long lost)
			{
				this.won = won;
				this.lost = lost;
			}

			public Coins(Coins coins)
			{
				this.won = coins.won;
				this.lost = coins.lost;
			}

			#region Properties

			public long Won
			{
				get { return this.won; }
				set { this.won = value; }
			}

			public long Lost
			{
				get { return this.lost; }
				set { this.lost = value; }
			}

			#endregion Properties

			#region ISerializable Members

			public override void Serialize(Builder builder)
			{
				builder.Write( "won", this.won );
				builder.Write( "lost", this.lost );
			}

			public override void Deserialize(Parser parser)
			{
				this.won = parser.ReadInt64( "won" );
				this.lost = parser.ReadInt64( "lost" );
			}

			#endregion ISerializable Members
		}

		/// <summary>
		/// A score value paired with the time it was recorded; SetChanges stamps it with UtcNow.
		/// </summary>
		[Serializable]
		public class Score : Serializable
		{
			#region Members

			protected DateTime time;
			protected double value;

			#endregion Members

			public Score()
			{ }

			public Score(DateTime time, double value)
			{
				this.time = time;
				this.value = value;
			}

			public Score(Score score)
			{
				this.time = score.time;
				this.value = score.value;
			}

			#region Properties

			public DateTime Time
			{
				get { return this.time; }
				set { this.time = value; }
			}

			public double Value
			{
				get { return this.value; }
				set { this.value = value; }
			}

			#endregion Properties

			#region ISerializable Members

			public override void Serialize(Builder builder)
			{
				builder.Write( "time", time );
				builder.Write( "value", value );
			}

			public override void Deserialize(Parser parser)
			{
				time = parser.ReadDateTime( "time" );
				value = parser.ReadDouble( "value" );
			}

			#endregion ISerializable Members
		}

		public class Scores : CustomList
		{
			public Scores()
			{ }

			/// <summary>
			/// Version is kept at position 0 of the list itself, read with GetInt64 and written by
			/// index.
			/// </summary>
			public long Version
			{
				get { return this.GetInt64( 0, 0 ); }
				set { this[0] = value; }
			}
		}

		#endregion Nested Types
	}
}
