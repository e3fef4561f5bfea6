using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Gambling
{
	/// <summary>
	/// Collectible reward sent with MatchEnd: the slots offered, the one won and the most coins
	/// that could have been won.
	/// </summary>
	[Serializable]
	public class CollectibleWin : Serializable
	{
		private Money win;
		private Collection<Money> slots;
		private long maxCoinsWin;

		public Money Win
		{
			get { return win; }
			set { win = value; }
		}

		public Collection<Money> Slots
		{
			get { return slots; }
			set { slots = value; }
		}

		public long MaxCoinsWin
		{
			get { return maxCoinsWin; }
			set { maxCoinsWin = value; }
		}

		public override void Serialize(Builder builder)
		{
			builder.Write("win", win);
			builder.Write("slots", slots);
			builder.Write("maxCoinsWin", maxCoinsWin);
		}

		public override void Deserialize(Parser parser)
		{
			win = parser.Read<Money>("win");
			slots = parser.ReadCollection<Money>("slots");
			maxCoinsWin = parser.ReadInt64("maxCoinsWin");
		}
	}
}
