/*
 * Pairs a country string with a RealMoney value; the value is written as a nested serializable
 * under value and rebuilt with Read<RealMoney>.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Payments
{
	/// <summary>
	/// The real-money price of a payable product in one country.
	/// </summary>
	[Serializable]
	public class PayableProductPrice : Serializable
	{
		private string country;
		private RealMoney value;

		/// <summary>
		/// Leaves both fields null until they are set or deserialized.
		/// </summary>
		public PayableProductPrice()
		{}

		public string Country
		{
			get { return this.country; }
			set { this.country = value; }
		}

		public RealMoney Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public override void Serialize(Builder builder)
		{
			builder.Write("country", this.country);
			builder.Write("value", this.value);
		}

		public override void Deserialize(Parser parser)
		{
			this.country = parser.ReadString("country", false);
			this.value = parser.Read<RealMoney>("value");
		}
	}
}
