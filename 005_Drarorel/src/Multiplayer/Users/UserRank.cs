/*
 * Holds one leaderboard entry: position, user, avatar, rank, bet rank, winnings and trophies, plus
 * an optional UserStats result. ResultWinnings and ResultBestScore give 0 and NaN when there is no
 * result. Serialize falls back to the stored winnings in that case.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.Serialization;
using System;

namespace Drarorel.Multiplayer.Users
{
	[Serializable]
	public class UserRank : Serializable
	{
		#region Members

		/// <summary>
		/// Set only by the constructor that takes a User and excluded from serialization, so a
		/// deserialized rank reports 0.
		/// </summary>
		[NonSerialized]
		protected readonly long userID;
		protected int position;
		protected UserBase user;
		protected string avatar;
		protected int rank;
		protected int betRank;
		protected long winnings;
		protected int trophies;
		[NonSerialized]
		protected UserStats result;

		#endregion Members

		public UserRank()
		{ }

		/// <summary>
		/// Fills avatar, position, user ID and winnings from the arguments; user, rank, bet rank
		/// and trophies keep their defaults.
		/// </summary>
		public UserRank(User ua, int position, long value)
		{
			this.avatar = ua.Avatar;
			this.position = position;
			this.userID = ua.UserID;
			this.winnings = value;
		}

		#region Properties

		public long UserID
		{ get { return this.userID; } }

		public UserBase User
		{ get { return this.user; } }

		public string Avatar
		{ get { return this.avatar; } }

		public int Position
		{
			get { return this.position; }
			set { this.position = value; }
		}

		public long Winnings
		{ get { return this.winnings; } }

		public int Trophies
		{ get { return this.trophies; } }

		public int Rank
		{ get { return this.rank; } }

		public int BetRank
		{ get { return this.betRank; } }

		public UserStats Result
		{ get { return this.result; } }

		public long ResultWinnings
		{ get { return this.Result == null ? 0 : this.Result.Winnings; } }

		/// <summary>
		/// NaN stands for no result or no best score, matching UserStats.BestScoreValue.
		/// </summary>
		public double ResultBestScore
		{ get { return this.Result == null ? Double.NaN : this.Result.BestScoreValue; } }

		#endregion Properties

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write( "position", this.position );
			builder.Write( "user", this.User );
			builder.Write( "avatar", this.avatar );
			builder.Write( "rank", this.rank );
			builder.Write( "betRank", this.betRank );
			// Result winnings take precedence when a result is present: stored 500 with result
			// winnings 800 writes 800.
			builder.Write( "winnings", this.result == null ? this.winnings : this.result.Winnings );
			builder.Write( "trophies", this.trophies );
		}

		public override void Deserialize(Parser parser)
		{
			this.position = parser.ReadInt32( "position" );
			this.user = parser.Read<UserBase>( "user" );
			this.avatar = parser.ReadString( "avatar", false );
			this.rank = parser.ReadInt32( "rank" );
			this.betRank = parser.ReadInt32( "betRank" );
			this.winnings = parser.ReadInt64( "winnings" );
			this.trophies = parser.ReadInt32( "trophies" );
		}

		#endregion ISerializable Members
	}
}
