using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Gambling
{
	/// <summary>
	/// Reply of Gamble.CollectFreeCoin: the coins collected from the position and the free-coins
	/// state after the collection.
	/// </summary>
	[Serializable]
	public class FreeCoinsClaimResult : Serializable
	{
		private int coins;
		private FreeCoinsState state;

		public FreeCoinsClaimResult()
		{
		}

		public int Coins
		{
			get { return coins; }
		}

		public FreeCoinsState State
		{
			get { return state; }
		}

		public override void Serialize(Builder builder)
		{
			builder.Write("coins", coins);
			builder.Write("state", state);
		}

		public override void Deserialize(Parser parser)
		{
			coins = parser.ReadInt32("coins");
			state = parser.Read<FreeCoinsState>("state");
		}
	}
}
