using System;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Games
{
	#region GameAction

	/// <summary>
	/// Represents a transaction of credits.
	/// Each action will be marked by an identifier [key],
	/// and has a fixed value of credits.
	/// Those action can be setup by the portal, and sent
	/// by the system to modify the users credits, giving
	/// them based on their activities.
	/// </summary>
	[Serializable]
	public class GameAction : Serializable, IDataReadable, IEntity<short>
	{
		/// <summary>
		/// Name under which the loaded set of actions is cached; other code looks it up by this
		/// exact string.
		/// </summary>
		public const string CACHE_KEY = "actions";

		#region Actions

		/// <summary>
		/// Represents the transaction of users registration.
		/// </summary>
		public const short ID_REGISTER = 1;
		/// <summary>
		/// Represents the generic transaction when no other option meets.
		/// </summary>
		public const short ID_GENERAL = 2;
		/// <summary>
		/// Represents the generic transaction when no other option meets.
		/// </summary>
		public const short ID_GENERAL_REFUND = 3;
		/// <summary>
		/// Represents the transaction of an ante or "bet" in a game.
		/// </summary>
		public const short ID_BET = 5;

		/// <summary>
		/// Represents the transaction of an daily bonus amount of credits.
		/// </summary>
		public const short ID_BONUS_DAILY = 10;
		/// <summary>
		/// Represents the transaction of an random bonus amount of credits.
		/// </summary>
		public const short ID_BONUS_RANDOM = 11;
		/// <summary>
		/// Represents the transaction of an random bonus amount of credits by an power-up.
		/// </summary>
		public const short ID_BONUS_RANDOM_POWERUP = 12;
		/// <summary>
		/// Represents the transaction of an random bonus amount of credits.
		/// </summary>
		public const short ID_BONUS_FREE = 13;
		/// <summary>
		/// Represents the transaction of an random bonus amount of credits by sharing a player.
		/// </summary>
		public const short ID_BONUS_SHARE = 14;
		/// <summary>
		/// Represents the transaction of an random bonus amount of currency by joining the users network.
		/// </summary>
		public const short ID_BONUS_NETWORK = 15;

		/// <summary>
		/// Represents the transaction of reward amount of currency as gift by one user to another.
		/// </summary>
		public const short ID_GIFT_CASH = 20;
		/// <summary>
		/// Represents the transaction of reward amount of currency as gift by one user to another.
		/// </summary>
		public const short ID_GIFT_COINS = 21;
		/// <summary>
		/// Represents the transaction of reward amount of currency as gift by one user to another.
		/// </summary>
		public const short ID_GIFT_PRODUCT = 22;

		/// <summary>
		/// Represents the transaction of an amount of cash of any type of real currency payment.
		/// </summary>
		public const short ID_PAYMENT_CASH = 30;
		/// <summary>
		/// Represents the refunding transaction of an amount of cash of any type of real currency payment.
		/// </summary>
		public const short ID_PAYMENT_CASH_REFUND = 31;
		/// <summary>
		/// Represents the transaction of coins for an real currency payment.
		/// </summary>
		public const short ID_PAYMENT_COINS = 32;
		/// <summary>
		/// Represents the refunding transaction of coins for an real currency payment.
		/// </summary>
		public const short ID_PAYMENT_COINS_REFUND = 33;
		/// <summary>
		/// Represents the transaction of an product for an real currency payment.
		/// </summary>
		public const short ID_PAYMENT_PRODUCT = 34;
		/// <summary>
		/// Represents the refunding transaction of an product for an real currency payment.
		/// </summary>
		public const short ID_PAYMENT_PRODUCT_REFUND = 35;

		/// <summary>
		/// Represents the transaction of buying a product.
		/// </summary>
		public const short ID_PRODUCT_BUY = 40;
		/// <summary>
		/// Represents the transaction of selling a product.
		/// </summary>
		public const short ID_PRODUCT_SELL = 41;
		/// <summary>
		/// Represents the transaction of recharging a product.
		/// </summary>
		public const short ID_PRODUCT_RECHARGE = 42;
		/// <summary>
		/// Represents the transaction of changing a product.
		/// </summary>
		public const short ID_PRODUCT_CHANGE = 43;

		/// <summary>
		/// Represents the transaction of an trophy amount of credits.
		/// </summary>
		public const short ID_TROPHY = 50;

		/// <summary>
		/// League and tournament transactions. Gaps between groups (for example 5 to 10) leave room
		/// for related identifiers.
		/// </summary>
		public const short ID_LEAGUE_REGISTER = 60;
		public const short ID_LEAGUE_PRIZE = 61;

		public const short ID_TOURNAMENT_REGISTER = 70;
		public const short ID_TOURNAMENT_PRIZE = 71;
		public const short ID_TOURNAMENT_CANCEL = 72;
		/// <summary>
		/// Manual credit adjustments and their reversal.
		/// </summary>
		public const short ID_CHEAT = 80;
		public const short ID_CHEAT_REFUND = 81;

		#endregion

		#region Fields

		/// <summary>
		/// Numeric index read from the "index" column, separate from the string key.
		/// </summary>
		protected short id;
		protected string key;
		protected bool enabled;
		protected bool stored;
		protected Money value;
		protected CustomTable profile;

		#endregion

		#region Constructors

		public GameAction()
		{}

		#endregion

		#region Properties

		public short ID
		{
			get { return this.id; }
			set { this.id = value; }
		}

		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating if this experience value of is enabled.
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating if the transactions regarding this attempt should be stored [in file].
		/// </summary>
		public bool Stored
		{
			get { return this.stored; }
			set { this.stored = value; }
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
		/// Amount only when the value is in cash; null value or coins currency gives 0.
		/// </summary>
		public int Cash
		{
			get { return this.value != null && this.value.Currency == CurrencyType.Cash ? this.value.Amount : 0; }
		}

		/// <summary>
		/// Amount only when the value is in coins; null value or cash currency gives 0.
		/// </summary>
		public int Coins
		{
			get { return this.value != null && this.value.Currency == CurrencyType.Coins ? this.value.Amount : 0; }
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
		/// <typeparam name="T">The type of game value to copy.</typeparam>
		/// <param name="value">The experience value to be copied.</param>
		public T Copy<T>(T value)
				where T : GameAction
		{
			// Copying onto itself would re-parse its own profile for nothing, so it returns early.
			if (object.ReferenceEquals(this, value))
			{
				return this as T;
			}

			// The key is not copied; the target keeps its own.
			this.id = value.id;
			this.enabled = value.enabled;
			this.stored = value.stored;
			// Money is shared by reference, not duplicated; changing it later affects both
			// actions.
			this.value = value.value;

			// Profile is deep-copied by round-tripping through text, so the two actions never
			// share a table. Types are guessed on the way back, so a value may not keep its exact
			// original type.
			this.profile = CustomTable.Parse(CustomTable.ToString(value.profile, false), ParseMode.GuessTypes);

			return this as T;
		}

		/// <summary>
		/// Compares the experience value's data to determine whether they are equal.
		/// </summary>
		/// <param name="value">The entity to check against.</param>
		public bool EntityEquals(GameAction value)
		{
			if (object.ReferenceEquals(this, value))
				return true;

			// The key takes part in equality even though Copy does not transfer it, so a copied
			// action can still differ here.
			if (!string.Equals(this.key, value.key))
				return false;

			if (this.id != value.id)
				return false;

			if (this.enabled != value.enabled)
				return false;

			if (this.stored != value.stored)
				return false;

			// Comparing Cash and Coins rather than Money treats a null value as equal to a zero
			// amount in either currency.
			if (this.Cash != value.Cash)
				return false;

			if (this.Coins != value.Coins)
				return false;

			// Profiles are compared by their serialized text, so two null profiles count as equal.
			if (!string.Equals(CustomTable.ToString(this.profile, false), CustomTable.ToString(value.profile, false)))
				return false;

			return true;
		}

		#endregion

		#region IDataReadeable Members

		public void Read(IDataReader reader)
		{
			// Column names here ("actionID", "index") differ from the serialized names ("key",
			// "id").
			this.key = reader.GetString("actionID", false);
			this.id = reader.GetInt16("index");
			this.enabled = reader.GetBoolean("enabled");
			this.stored = reader.GetBoolean("stored");
			this.value = new Money(reader.GetInt32("value"), reader.GetEnum<CurrencyType>("currency"));
			// A missing profile becomes an empty table, so after reading Profile is never null.
			this.profile = reader.GetTable("profile") ?? new CustomTable();
		}

		#endregion

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write("id", this.id);
			builder.Write("key", this.key);
			builder.Write("enabled", this.enabled);
			builder.Write("stored", this.stored);
			builder.Write("value", this.value);
			builder.Write("profile", this.profile);
		}

		public override void Deserialize(Parser parser)
		{
			this.id = parser.ReadInt16("id");
			this.key = parser.ReadString("key", false);
			this.enabled = parser.ReadBoolean("enabled");
			this.stored = parser.ReadBoolean("stored");
			this.value = parser.Read<Money>("value");
			// Same rule as Read: profile is never null after deserializing.
			this.profile = parser.ReadTable("profile", null) ?? new CustomTable();
		}

		#endregion
	}

	#endregion
}
