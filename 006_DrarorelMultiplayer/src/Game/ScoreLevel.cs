using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Game
{
	/// <summary>
	/// A stage's score threshold: from Min score on the player earns Stars, with the rewards of
	/// that star count.
	/// </summary>
	public class ScoreLevel : ISerializable
	{
		private long min;
		private short stars;
		private Collection<Reward> rewards;

		public ScoreLevel()
		{
			rewards = new Collection<Reward>();
		}

		public long Min
		{
			get { return min; }
		}

		public short Stars
		{
			get { return stars; }
		}

		public Collection<Reward> Rewards
		{
			get { return rewards; }
		}

		public void Serialize(Builder builder)
		{
			builder.Write("min", min);
			builder.Write("stars", stars);
			builder.WriteCollection("rewards", rewards);
		}

		public void Deserialize(Parser parser)
		{
			min = parser.ReadInt64("min");
			stars = parser.ReadInt16("stars");
			rewards = parser.ReadCollection<Reward>("rewards") ?? new Collection<Reward>();
		}
	}

	/// <summary>
	/// A reward of a score level: an amount of the Type currency between CurrencyFrom and
	/// CurrencyTo, or, for a product reward, the product package PackageID.
	/// </summary>
	public class Reward : ISerializable
	{
		private CurrencyType type;
		private long currencyFrom;
		private long currencyTo;
		private long packageID;

		public Reward()
		{
		}

		public CurrencyType Type
		{
			get { return type; }
		}

		public long CurrencyFrom
		{
			get { return currencyFrom; }
		}

		public long CurrencyTo
		{
			get { return currencyTo; }
		}

		public long PackageID
		{
			get { return packageID; }
		}

		public void Serialize(Builder builder)
		{
			builder.Write("type", type);
			builder.Write("currencyFrom", currencyFrom);
			builder.Write("currencyTo", currencyTo);
			builder.Write("packageID", packageID);
		}

		public void Deserialize(Parser parser)
		{
			type = (CurrencyType)parser.ReadEnum(typeof(CurrencyType), "type");
			currencyFrom = parser.ReadInt64("currencyFrom");
			currencyTo = parser.ReadInt64("currencyTo");
			packageID = parser.ReadInt64("packageID");
		}
	}
}
