/*
 * Carries XP, XP gained, level, rank and reward coins and cash as event data under short keys. All
 * six are settable and kept as long, long, int, short, int and int.
 */
using System;
using Drarorel.Serialization;
using Drarorel.Principal;

namespace Drarorel.Multiplayer.Events
{
	/// <summary>
	/// Event that carries the player's new experience, level and rank, the XP gained and the
	/// rewards a level-up brought. A zero Level or Rank means unchanged.
	/// </summary>
	[Serializable]
	public class XPChangeEventData : Serializable, IEventData
	{
		private long xp;
		private long xpDelta;
		private int level;
		private short rank;
		private int rewardCoins;
		private int rewardCash;

		public XPChangeEventData() {}

		public long XP {
			get { return xp; }
			set { xp = value; }
		}

		public long XPDelta {
			get { return xpDelta; }
			set { xpDelta = value; }
		}

		public int Level {
			get { return level; }
			set { level = value; }
		}

		public short Rank {
			get { return rank; }
			set { rank = value; }
		}

		public int RewardCoins {
			get { return rewardCoins; }
			set { rewardCoins = value; }
		}

		public int RewardCash {
			get { return rewardCash; }
			set { rewardCash = value; }
		}

        public override void Deserialize(Drarorel.Serialization.Parser parser) {
			xp = parser.ReadInt64("xp");
			xpDelta = parser.ReadInt64("xpd");
			level = parser.ReadInt32("l");
			// Rank is a short field read with ReadInt16, so the field type and read width must
			// stay in step with what Serialize writes.
			rank = parser.ReadInt16("r");
			rewardCoins = parser.ReadInt32("rco");
			rewardCash = parser.ReadInt32("rca");
		}

        /// <summary>
        /// The keys xp, xpd, l, r, rco and rca are the wire names; a change must be made in both
        /// methods.
        /// </summary>
        public override void Serialize(Drarorel.Serialization.Builder builder) {
			builder.Write("xp", xp);
			builder.Write("xpd", xpDelta);
			builder.Write("l", level);
			builder.Write("r", rank);
			builder.Write("rco", rewardCoins);
			builder.Write("rca", rewardCash);
		}
	}
}
