using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Gambling
{
	/// <summary>
	/// Reply of Gamble.GetWheelOfFortune: the prizes on the wheel's slots and the slot the server
	/// already chose as the win.
	/// </summary>
	[Serializable]
	public class WheelOfFortune : Serializable
	{
		private Collection<Money> slots;
		private int winSlot;

		public WheelOfFortune()
		{
			slots = new Collection<Money>();
		}

		public Collection<Money> Slots
		{
			get { return slots; }
		}

		public int WinSlot
		{
			get { return winSlot; }
		}

		public override void Serialize(Builder builder)
		{
			builder.WriteCollection("slots", slots);
			builder.Write("winSlot", winSlot);
		}

		public override void Deserialize(Parser parser)
		{
			slots = parser.ReadCollection<Money>("slots") ?? new Collection<Money>();
			winSlot = parser.ReadInt32("winSlot");
		}
	}
}
