using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Payments
{
	/// <summary>
	/// A product sold for real money in the platform store (ProductStore.GetProducts): what it
	/// grants (Purchase) and its prices per country.
	/// </summary>
	[Serializable]
	public class PayableProduct : Serializable
	{
		private string key;
		private string group;
		private int priority;
		private Money purchase;
		private Collection<PayableProductPrice> prices;
		private TimeSpan adFreeTime;
		private CustomTable profile;

		public PayableProduct()
		{}

		/// <summary>
		/// Store key; the platform store id is "&lt;GameID&gt;.&lt;Key&gt;".
		/// </summary>
		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		/// <summary>
		/// Product group ("cash", "coins", "bundle", "avatar").
		/// </summary>
		public string Group
		{
			get { return this.group; }
			set { this.group = value; }
		}

		public int Priority
		{
			get { return this.priority; }
			set { this.priority = value; }
		}

		/// <summary>
		/// The in-game amount the purchase grants.
		/// </summary>
		public Money Purchase
		{
			get { return this.purchase; }
			set { this.purchase = value; }
		}

		public Collection<PayableProductPrice> Prices
		{
			get { return this.prices; }
			set { this.prices = value; }
		}

		/// <summary>
		/// Ad-free time granted by a successful payment.
		/// </summary>
		public TimeSpan AdFreeTime
		{
			get { return this.adFreeTime; }
			set { this.adFreeTime = value; }
		}

		public CustomTable Profile
		{
			get { return this.profile; }
			set { this.profile = value; }
		}

		public override void Serialize(Builder builder)
		{
			builder.Write("key", this.key);
			builder.Write("group", this.group);
			builder.Write("priority", this.priority);
			builder.Write("purchase", this.purchase);
			builder.WriteCollection("prices", this.prices);
			builder.Write("adFreeTime", this.adFreeTime);
			builder.Write("profile", this.profile);
		}

		public override void Deserialize(Parser parser)
		{
			this.key = parser.ReadString("key", false);
			this.group = parser.ReadString("group", false);
			this.priority = parser.ReadInt32("priority");
			this.purchase = parser.Read<Money>("purchase");
			this.prices = parser.ReadCollection<PayableProductPrice>("prices") ?? new Collection<PayableProductPrice>();
			this.adFreeTime = parser.ReadTimeSpan("adFreeTime");
			this.profile = parser.ReadTable("profile", null) ?? new CustomTable();
		}
	}
}
