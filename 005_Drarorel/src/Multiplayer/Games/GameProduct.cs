using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Games
{
	#region GameProduct

	/// <summary>
	/// A purchasable item with its list of per-deal prices.
	/// </summary>
	[Serializable]
	public class GameProduct : Serializable, IDataReadable, IEntity<short>
	{
		public const string CACHE_KEY = "products";

		#region Fields

		protected short id;
		protected string key;
		protected string group;
		protected bool enabled;
		/// <summary>
		/// Display order of products.
		/// </summary>
		protected byte priority;
		protected long lifetime;
		/// <summary>
		/// Only carried through serialization from version 40100 on; Read and Copy leave it
		/// unchanged.
		/// </summary>
		protected short amount;
		protected CustomTable profile;
		protected Collection<GameProductPrice> prices;

		#endregion

		#region Constructors

		public GameProduct()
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

		public string Group
		{
			get { return this.group; }
			set { this.group = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating if this product is purchasable.
		/// </summary>
		public bool Enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		/// <summary>
		/// Gets or sets a priority order to show the products.
		/// </summary>
		public byte Priority
		{
			get { return this.priority; }
			set { this.priority = value; }
		}

		/// <summary>
		/// Gets or sets the lifetime of the product before expiring or giveing the bonus, in seconds.
		/// The type of final value will depend on the product's group.
		/// </summary>
		public long Lifetime
		{
			get { return this.lifetime; }
			set { this.lifetime = value; }
		}

		/// <summary>
		/// Gets or sets the count or amount that this product will add to the user wallet when purchased or awarded.
		/// </summary>
		public short Amount
		{
			get { return this.amount; }
			set { this.amount = value; }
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

		/// <summary>
		/// Gets or sets the collection of deals associated to this product.
		/// </summary>
		public Collection<GameProductPrice> Prices
		{
			get { return this.prices; }
			set { this.prices = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies the specified value to this instance.
		/// </summary>
		/// <typeparam name="T">The type of game value to copy.</typeparam>
		/// <param name="value">The experience value to be copied.</param>
		/// <param name="copyIndex">Indicates whether the index id of the entity should be copied onto yourself.</param>
		public T Copy<T>(T value, bool copyIndex = false, bool copyPrices = false)
				where T : GameProduct
		{
			// A null source leaves this product unchanged.
			if (value == null)
			{
				return this as T;
			}

			if (!object.ReferenceEquals(this, value))
			{
				// Id, key and amount are not part of this block; the id and key are taken only when
				// copyIndex is set.
				this.group = value.group;
				this.enabled = value.enabled;
				this.priority = value.priority;
				this.lifetime = value.lifetime;

				this.profile = CustomTable.Parse(CustomTable.ToString(value.profile, false), ParseMode.GuessTypes);
			}

			if (copyIndex)
			{
				this.id = value.id;
				this.key = value.key;
			}

			// if no copied index it will use the original
			// deals to add, remove or update to avoid lost
			// of single deals.
			if (copyPrices)
			{
				// Full replace: every source price is deep-copied with its index. A null source
				// list throws here.
				this.prices = new Collection<GameProductPrice>();

				foreach (GameProductPrice deal in value.prices)
				{
					this.prices.Add(new GameProductPrice().Copy(deal, true));
				}
			}
			else
			{
				if (this.prices == null)
				{
					this.prices = new Collection<GameProductPrice>();
				}

				// Merge mode: a price is matched on deal (case-insensitive) plus currency. Matches
				// are updated in place and keep their object identity; new ones are added.
				Collection<GameProductPrice> valuePrices = value.prices ?? new Collection<GameProductPrice>();

				foreach (GameProductPrice priceValue in valuePrices)
				{
					GameProductPrice local = this.prices.Find(l => StringUtil.IsEquals(l.Deal, priceValue.Deal, true)
						&& l.Value.Currency == priceValue.Value.Currency);

					if (local == null)
					{
						this.prices.Add(new GameProductPrice().Copy(priceValue));
					}
					else
					{
						local.Copy(priceValue);
					}
				}

				// Second pass walks backwards so removing an item does not shift those still to
				// visit. Any local price without a source match is dropped, so an empty source
				// empties the list.
				Collection<GameProductPrice> localPrices = this.prices;
				for (int i = localPrices.Count - 1; i >= 0; i--)
				{
					GameProductPrice item = localPrices[i];
					GameProductPrice desired = valuePrices.Find(l => StringUtil.IsEquals(l.Deal, item.Deal, true)
						&& l.Value.Currency == item.Value.Currency);

					if (desired == null)
					{
						localPrices.Remove(item);
					}
				}
			}

			return this as T;
		}

		/// <summary>
		/// Compares the experience value's data to determine whether they are equal.
		/// </summary>
		/// <param name="value">The entity to check against.</param>
		public bool EntityEquals(GameProduct value)
		{
			if (object.ReferenceEquals(this, value))
				return true;

			if (!object.Equals(this.id, value.id))
				return false;

			// Equality ignores prices and amount; two products with different prices can still be
			// equal.
			if (this.key != value.key)
				return false;

			if (!string.Equals(this.group, value.group))
				return false;

			if (this.enabled != value.enabled)
				return false;

			if (this.priority != value.priority)
				return false;

			if (this.lifetime != value.lifetime)
				return false;

			if (!string.Equals(CustomTable.ToString(this.profile, false), CustomTable.ToString(value.profile, false)))
				return false;

			return true;
		}

		/// <summary>
		/// First enabled price in the given currency whose deal matches (case-insensitive). A null
		/// deal matches a price with a null deal or the "default" deal. Returns null when none.
		/// </summary>
		public GameProductPrice GetPrice(string deal, string currency)
		{
			if (CollectionUtil.IsNotNullOrEmpty(this.prices))
			{
				foreach (GameProductPrice gameDeal in this.prices)
				{
					if (gameDeal.Enabled == false)
					{
						continue;
					}

					if (Currencies.FromString(currency) == gameDeal.Value.Currency
						&& ((deal == null && (deal == gameDeal.Deal || StringUtil.IsEquals("default", gameDeal.Deal, true)))
							|| StringUtil.IsEquals(gameDeal.Deal, deal, true)))
					{
						return gameDeal;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Prefers cash over coins for the same deal. Disabled and zero-amount prices are skipped;
		/// when several match in one currency the last one wins.
		/// </summary>
		public GameProductPrice GetPrice(string deal)
		{
			if (CollectionUtil.IsNullOrEmpty(this.prices))
			{
				return null;
			}

			GameProductPrice coinsPrice = null;
			GameProductPrice cashPrice = null;
			foreach (GameProductPrice gameDeal in this.prices)
			{
				if (gameDeal.Enabled == false)
				{
					continue;
				}

				if (gameDeal.Value == null || gameDeal.Value.Amount == 0)
					continue;

				if (deal == null && (deal == gameDeal.Deal || StringUtil.IsEquals("default", gameDeal.Deal, true))
					|| StringUtil.IsEquals(gameDeal.Deal, deal, true))
				{
					switch (gameDeal.Value.Currency)
					{
						case CurrencyType.Coins:
							coinsPrice = gameDeal;
							break;
						case CurrencyType.Cash:
							cashPrice = gameDeal;
							break;
					}
				}
			}

			return cashPrice ?? coinsPrice;
		}

		/// <summary>
		/// Zero means no matching coins price, not a free item.
		/// </summary>
		public long GetCoinsPrice(string deal)
		{
			GameProductPrice price = this.GetPrice(deal, "COINS");
			return price == null ? 0L : Convert.ToInt64(price.Value.Amount);
		}

		public long GetCashPrice(string deal)
		{
			GameProductPrice price = this.GetPrice(deal, "CASH");
			return price == null ? 0L : Convert.ToInt64(price.Value.Amount);
		}

		/// <summary>
		/// Combines default cash and coin prices into one number, e.g. cash 3 and coins 250 give 3
		/// × 100 + 250 = 550. Different prices can collide (cash 2 and coins 350 also give 550).
		/// </summary>
		public int GetPriceHashCode()
		{
			return Convert.ToInt32(NumberUtil.IsNull((float)this.GetCashPrice("default"), 0f) * 100f
				+ NumberUtil.IsNull((float)this.GetCoinsPrice("default"), 0f));
		}

		#endregion

		#region IDataReadeable Members

		public void Read(IDataReader reader)
		{
			this.id = reader.GetInt16("index");
			this.key = reader.GetString("productID", false);
			this.group = reader.GetString("group", false);
			this.enabled = reader.GetBoolean("enabled");
			this.priority = reader.GetByte("priority");
			this.lifetime = reader.GetInt64("lifetime");
			this.profile = reader.GetTable("profile") ?? new CustomTable();

			// Prices come from the reader's next result set; every row there is taken as a price
			// of this product.
			this.prices = new Collection<GameProductPrice>();
			if (reader.NextResult())
			{
				while (reader.Read())
				{
					this.prices.Add(reader.GetValue<GameProductPrice>());
				}
			}
		}

		#endregion

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
#pragma warning disable 618
			// From format version 40100 the amount field is also written; older peers get the
			// earlier layout without it. Field order must match Deserialize.
			if (builder.Version >= VersionInfo.V040100)
			{
				builder.Write("id", this.id);
				builder.Write("key", this.key);
				builder.Write("group", this.group);
				builder.Write("enabled", this.enabled);
				builder.Write("priority", this.priority);
				builder.Write("lifetime", this.lifetime);
				builder.Write("amount", this.amount);
				builder.Write("profile", this.profile);
				builder.WriteCollection<GameProductPrice>("prices", this.prices);
			}
			else
			{
				builder.Write("id", this.id);
				builder.Write("key", this.key);
				builder.Write("group", this.group);
				builder.Write("enabled", this.enabled);
				builder.Write("priority", this.priority);
				builder.Write("lifetime", this.lifetime);
				builder.Write("profile", this.profile);
				builder.WriteCollection<GameProductPrice>("prices", this.prices);
			}
#pragma warning restore 618
		}

		public override void Deserialize(Parser parser)
		{
#pragma warning disable 618
			// Must mirror Serialize for the same version, or fields are read under the wrong
			// layout.
			if (parser.Version >= VersionInfo.V040100)
			{
				this.id = parser.ReadInt16("id");
				this.key = parser.ReadString("key", false);
				this.group = parser.ReadString("group", false);
				this.enabled = parser.ReadBoolean("enabled");
				this.priority = parser.ReadByte("priority");
				this.lifetime = parser.ReadInt64("lifetime");
				this.amount = parser.ReadInt16("amount");
				this.profile = parser.ReadTable("profile", null) ?? new CustomTable();
				// A missing prices list becomes empty, so Prices is never null after
				// deserializing.
				this.prices = parser.ReadCollection<GameProductPrice>("prices") ?? new Collection<GameProductPrice>();
			}
			else
			{
				this.id = parser.ReadInt16("id");
				this.key = parser.ReadString("key", false);
				this.group = parser.ReadString("group", false);
				this.enabled = parser.ReadBoolean("enabled");
				this.priority = parser.ReadByte("priority");
				this.lifetime = parser.ReadInt64("lifetime");
				this.profile = parser.ReadTable("profile", null) ?? new CustomTable();
				this.prices = parser.ReadCollection<GameProductPrice>("prices") ?? new Collection<GameProductPrice>();
			}
#pragma warning restore 618
		}

		#endregion
	}

	#endregion
}
