/*
 * Describes a coin bonus together with the delay until it is granted, keeping and serializing that
 * delay rather than an absolute time.
 */
using Drarorel.Serialization;
using System;

namespace Drarorel.Multiplayer.Users
{
	[Serializable]
	public class UserIntervalBonus : Serializable
	{
		#region Members

		protected TimeSpan grantAfter;
		protected int coins;

		#endregion Members

		public UserIntervalBonus()
		{ }

		/// <summary>
		/// grantAfter is time minus the current UtcNow: a time 90 seconds ahead gives 00:01:30, and
		/// a past time gives a negative span. Subtract ignores DateTimeKind, so time should be UTC.
		/// </summary>
		public UserIntervalBonus(DateTime time, int coins)
		{
			this.grantAfter = time.Subtract( DateTime.UtcNow );
			this.coins = coins;
		}

		#region Properties

		public TimeSpan GrantAfter
		{ get { return this.grantAfter; } }

		public int Coins
		{ get { return this.coins; } }

		#endregion Properties

		#region Serializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write( "grantAfter", this.grantAfter );
			builder.Write( "coins", this.coins );
		}

		public override void Deserialize(Parser parser)
		{
			this.grantAfter = parser.ReadTimeSpan( "grantAfter" );
			this.coins = parser.ReadInt32( "coins" );
		}

		#endregion Serializable Members
	}
}
