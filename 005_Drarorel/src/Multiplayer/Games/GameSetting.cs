/*
 * Holds one named configuration table with an integer version, which falls back to the seconds of
 * DateTimeUtil.SubtractMilenium when no version above zero is given.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Games
{
	#region GameSetting

	[Serializable]
	public class GameSetting : Serializable, IEntity<int>
	{
		public const string CACHE_KEY = "settings";

		#region Fields

		protected string key;
		protected int version;
		protected CustomTable value;

		#endregion

		#region Constructors

		public GameSetting()
		{}
		public GameSetting(string key, CustomTable value, int version = 0)
		{
			this.key = key;
			this.value = value;
			this.version = (version > 0) ? version : (int)DateTimeUtil.SubtractMilenium().TotalSeconds;
		}

		#endregion

		#region Properties

		public int ID
		{
			// Derived from the key's hash, so settings that share a key share an ID.
			get { return this.key.ToHashCode(true); }
		}

		public string Key
		{
			get { return this.key; }
		}

		public CustomTable Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public int Version
		{
			get
			{
				// A version of zero or below is replaced on first read and then kept.
				if (this.version <= 0)
				{
					this.version = (int)DateTimeUtil.SubtractMilenium().TotalSeconds;
				}

				return this.version;
			}
			set { this.version = value; }
		}

		#endregion

		#region ISerializable Members

		/// <summary>
		/// Only key and value are written, so a deserialized setting gets its version from the
		/// getter's fallback.
		/// </summary>
		public override void Serialize(Builder builder)
		{
			builder.Write("key", this.key);
			builder.Write("value", this.value);
		}

		public override void Deserialize(Parser parser)
		{
			this.key = parser.ReadString("key", false);
			this.value = parser.ReadTable("value", null) ?? new CustomTable();
		}

		#endregion
	}

	#endregion
}
