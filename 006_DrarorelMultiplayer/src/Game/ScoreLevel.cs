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
	/// A reward range of a score level: the currency amount lies between CurrencyFrom and
	/// CurrencyTo.
	/// </summary>
	public class Reward : ISerializable
	{
		private long currencyFrom;
		private long currencyTo;

		public Reward()
		{
		}

		public long CurrencyFrom
		{
			get { return currencyFrom; }
		}

		public long CurrencyTo
		{
			get { return currencyTo; }
		}

		public void Serialize(Builder builder)
		{
			builder.Write("currencyFrom", currencyFrom);
			builder.Write("currencyTo", currencyTo);
		}

		public void Deserialize(Parser parser)
		{
			currencyFrom = parser.ReadInt64("currencyFrom");
			currencyTo = parser.ReadInt64("currencyTo");
		}
	}
}
