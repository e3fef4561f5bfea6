using System;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Games
{
	#region GameTrophy

	[Serializable]
	public class GameTrophy : Serializable, IDataReadable, IEntity<short>
	{
		public const string CACHE_KEY = "trophies";

		#region Fields

		protected short id;
		protected string key;
		protected short sectionID;
		protected bool enabled;
		protected Money value;
		protected CustomTable profile;

		#endregion

		#region Constructors

		public GameTrophy()
		{}

		/// <summary>
		/// The index is left at 0; callers set ID separately.
		/// </summary>
		public GameTrophy(string key, short sectionID, bool enabled, Money value, CustomTable profile)
		{
			this.key = key;
			this.sectionID = sectionID;
			this.enabled = enabled;
			this.value = value;
			this.profile = profile;
		}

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

		public short SectionID
		{
			get { return this.sectionID; }
			set { this.sectionID = value; }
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
		/// Gets or sets the value of the transaction i.e. the amount of credits to be added and subtracted.
		/// </summary>
		public Money Value
		{
			get { return this.value; }
			set { this.value = value; }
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
				where T : GameTrophy
		{
			if (object.ReferenceEquals(this, value))
			{
				return this as T;
			}

			this.id = value.id;
			this.key = value.key;
			this.sectionID = value.sectionID;
			this.enabled = value.enabled;
			// Money is shared by reference with the source.
			this.value = value.value;

			this.profile = CustomTable.Parse(CustomTable.ToString(value.profile, false), ParseMode.GuessTypes);

			return this as T;
		}

		/// <summary>
		/// Compares the experience value's data to determine whether they are equal.
		/// </summary>
		/// <param name="gt">The entity to check against.</param>
		public bool EntityEquals(GameTrophy gt)
		{
			if (object.ReferenceEquals(this, gt))
				return true;

			if (!string.Equals(this.key, gt.key))
				return false;

			if (this.id != gt.id)
				return false;

			if (this.sectionID != gt.sectionID)
				return false;

			if (this.enabled != gt.enabled)
				return false;

			// Throws when this trophy has no value; a null value on the other side gives false.
			if (!this.value.Equals(gt.value))
				return false;

			if (!string.Equals(CustomTable.ToString(this.profile, false), CustomTable.ToString(gt.profile, false)))
				return false;

			return true;
		}

		#endregion

		#region IDataReadeable Members

		public void Read(IDataReader reader)
		{
			this.key = reader.GetString("trophyID", false);
			this.id = reader.GetInt16("index");
			// Section is a hash of the level text folded into the short range. Different levels
			// can share a section, and a negative hash gives a negative section.
			this.sectionID = (short)(reader.GetString("levelID", false).ToHashCode(true) % short.MaxValue);
			this.enabled = reader.GetBoolean("enabled");
			// The amount comes from the "coins" column whatever the currency column says.
			this.value = new Money(reader.GetInt32("coins"), Currencies.FromString(reader.GetString("currency", false)));
			this.profile = reader.GetTable("profile") ?? new CustomTable();
		}

		#endregion

		#region ISerializable Members

		public override void Serialize(Builder builder)
		{
			builder.Write("id", this.id);
			builder.Write("key", this.key);
			builder.Write("sectionID", this.sectionID);
			builder.Write("enabled", this.enabled);
			builder.Write("value", this.value);
			builder.Write("profile", this.profile);
		}

		public override void Deserialize(Parser parser)
		{
			this.id = parser.ReadInt16("id");
			this.key = parser.ReadString("key", false);
			this.sectionID = parser.ReadInt16("sectionID");
			this.enabled = parser.ReadBoolean("enabled");
			this.value = parser.Read<Money>("value");
			this.profile = parser.ReadTable("profile", null) ?? new CustomTable();
		}

		#endregion
	}

	#endregion
}
