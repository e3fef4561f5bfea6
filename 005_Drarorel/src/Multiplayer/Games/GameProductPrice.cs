using System;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Games
{
	#region GameProductPrice

	/// <summary>
	/// One price of a product for a single deal and currency; a product holds several.
	/// </summary>
	[Serializable]
	public class GameProductPrice : Serializable, IDataReadable
	{
		#region Fields

		protected short id;
		protected string dealID;
		protected Money value;
		protected bool enabled;
		protected string parentDealID;
		protected CustomTable profile;

		#endregion

		#region Constructors

		public GameProductPrice()
		{}

		/// <summary>
		/// The index and enabled flag keep their defaults (0 and false), so a price built here is
		/// skipped by lookups until enabled.
		/// </summary>
		public GameProductPrice(string dealID, Money value, string parentDealID)
		{
			this.dealID = dealID;
			this.value = value;
			this.parentDealID = parentDealID;
		}

		#endregion

		#region Properties

		public short ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public string Deal
		{
			get { return this.dealID; }
			set { this.dealID = value; }
		}

		/// <summary>
		/// Gets or sets the value of the transaction i.e. the amount of credits to be added and subtracted.
		/// </summary>
		public Money Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating if this product is purchasable.
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		public string ParentDeal
		{
			get { return this.parentDealID; }
			set { parentDealID = value; }
		}

		/// <summary>
		/// Custom information of the bonus type [eg. bonus streak on insane]. This parameter is left null by default. <br />
		/// It's intended to be used by the UI to inform some extra description on the pop-ups.
		/// </summary>
		public CustomTable Profile
		{
			get { return this.profile; }
			set { this.profile = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies the specified value to this instance.
		/// </summary>
		/// <param name="value">The experience value to be copied.</param>
		public GameProductPrice Copy(GameProductPrice value, bool copyIndex = false)
		{
			if (object.ReferenceEquals(this, value))
			{
				return this;
			}

			this.dealID = value.dealID;
			this.enabled = value.enabled;
			// Money is shared by reference with the source.
			this.value = value.value;

			this.parentDealID = value.parentDealID;
			// Deep copy of the profile through its text form, as in GameAction.
			this.profile = CustomTable.Parse(CustomTable.ToString(value.profile, false), ParseMode.GuessTypes);

			if (copyIndex)
			{
				this.id = value.id;
			}

			return this;
		}

		/// <summary>
		/// Compares the experience value's data to determine whether they are equal.
		/// </summary>
		/// <param name="value">The entity to check against.</param>
		public bool EntityEquals(GameProductPrice value)
		{
			if (object.ReferenceEquals(this, value))
				return true;

			if (!string.Equals(this.dealID, value.dealID))
				return false;

			if (this.id != value.id)
				return false;

			// A null value on either side always makes the prices unequal, even when both are
			// null.
			if (this.value == null
				|| value.Value == null
				|| this.value.Amount != value.value.Amount
				|| this.value.Currency != value.Value.Currency)
				return false;

			if (this.enabled != value.enabled)
				return false;

			if (!this.value.Equals(value.value))
				return false;

			if (!string.Equals(this.parentDealID, value.parentDealID))
				return false;

			if (!string.Equals(CustomTable.ToString(this.profile, false), CustomTable.ToString(value.profile, false)))
				return false;

			return true;
		}

		#endregion

		#region IDataReadeable Members

		public void Read(IDataReader reader)
		{
			this.dealID = reader.GetString("deal", false);
			this.id = reader.GetInt16("index");
			// The value column is read as a float and rounded to a whole amount; 12.5 becomes 12
			// under banker's rounding.
			this.value = new Money(Convert.ToInt32(reader.GetSingle("value")), Currencies.FromString(reader.GetString("currency", false)));
			this.enabled = reader.GetBoolean("enabled");
			this.parentDealID = reader.GetString("parentDeal", false);
			// Missing profile is replaced by an empty table.
			this.profile = reader.GetTable("profile") ?? new CustomTable();
		}

		#endregion

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write("id", this.id);
			builder.Write("dealID", this.dealID);
			builder.Write("value", this.value);
			builder.Write("enabled", this.enabled);
			builder.Write("parentDealID", this.parentDealID);
			builder.Write("profile", this.profile);
		}

		public override void Deserialize(Parser parser)
		{
			this.id = parser.ReadInt16("id");
			this.dealID = parser.ReadString("dealID", false);
			this.value = parser.Read<Money>("value");
			this.enabled = parser.ReadBoolean("enabled");
			this.parentDealID = parser.ReadString("parentDealID", false);
			this.profile = parser.ReadTable("profile", null) ?? new CustomTable();
		}

		#endregion
	}

	#endregion
}
