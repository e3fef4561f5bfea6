using System;
using Drarorel.Principal;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Gambling
{
	/// <summary>
	/// The player's free coins: whether the store is full, when and how much the next income comes,
	/// and the coins lying on the club's positions (name and value of each). Sent with the user and
	/// as the free-coins event.
	/// </summary>
	[Serializable]
	public class FreeCoinsState : Serializable, IEventData
	{
		private bool isFull;
		private long nextCoinsInSeconds;
		private long nextAmount;
		private Item32[] coinsOnPositions;

		public FreeCoinsState()
		{
			coinsOnPositions = new Item32[0];
		}

		public FreeCoinsState(bool isFull, long nextCoinsInSeconds, long nextAmount) : this()
		{
			this.isFull = isFull;
			this.nextCoinsInSeconds = nextCoinsInSeconds;
			this.nextAmount = nextAmount;
		}

		public bool IsFull
		{
			get { return isFull; }
		}

		public long NextCoinsInSeconds
		{
			get { return nextCoinsInSeconds; }
		}

		public long NextAmount
		{
			get { return nextAmount; }
		}

		public Item32[] CoinsOnPositions
		{
			get { return coinsOnPositions; }
			set { coinsOnPositions = value ?? new Item32[0]; }
		}

		public override void Serialize(Builder builder)
		{
			builder.Write("isFull", isFull);
			builder.Write("nextCoinsInSeconds", nextCoinsInSeconds);
			builder.Write("nextAmount", nextAmount);
			builder.WriteArray("coinsOnPositions", coinsOnPositions);
		}

		public override void Deserialize(Parser parser)
		{
			isFull = parser.ReadBoolean("isFull");
			nextCoinsInSeconds = parser.ReadInt64("nextCoinsInSeconds");
			nextAmount = parser.ReadInt64("nextAmount");
			coinsOnPositions = parser.ReadArray<Item32>("coinsOnPositions") ?? new Item32[0];
		}
	}
}
