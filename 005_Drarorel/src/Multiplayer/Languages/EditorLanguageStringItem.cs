/*
 * Carries one editable text string: its key, a note, the text, a length limit, a version and a
 * user id. It goes through Builder and Parser under fixed key names, and ValidateFields decides
 * whether it can be accepted.
 */
using System;
using Drarorel.Collections;
using Drarorel.Data;
using Drarorel.Serialization;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Languages
{
	public class EditorLanguageStringItem : IEntity<string>, ISerializable
	{
		private string key;
		private string note;
		private string value;
		private int maxLength;
		private int version;
		private long userID;

		public EditorLanguageStringItem() { }

		public EditorLanguageStringItem(string key, string note, string value, int maxLength, int version, long userID)
		{
			this.key = key;
			this.value = value;
			this.note = note;
			this.version = version;
			this.maxLength = maxLength;
			this.version = version;
			this.userID = userID;
		}

		/// <summary>
		/// The entity identity is the key itself, so two items with the same key count as the same
		/// entity.
		/// </summary>
		public string ID
		{
			get { return this.key; }
		}

		public string Key
		{
			get { return this.key; }
			set { this.key = value; }
		}

		public string Note
		{
			get { return this.note; }
			set { this.note = value; }
		}

		public string Value
		{
			get { return this.value; }
			set { this.value = value; }
		}

		public int MaxLength
		{
			get { return this.maxLength; }
			set { this.maxLength = value; }
		}

		public int Version
		{
			get { return this.version; }
			set { this.version = value; }
		}

		public long UserID
		{
			get { return this.userID; }
			set { this.userID = value; }
		}

		public void Serialize(Builder builder)
		{
			builder.Write("key", this.key);
			builder.Write("note", this.note);
			builder.Write("value", this.value);
			builder.Write("maxLength", this.maxLength);
			builder.Write("version", this.version);
			builder.Write("userID", this.userID);
		}

		/// <summary>
		/// Reads the keys in the same order Serialize writes them, so adding a field means updating
		/// both methods.
		/// </summary>
		public void Deserialize(Parser parser)
		{
			this.key = parser.ReadString("key", false);
			this.note = parser.ReadString("note", false);
			this.value = parser.ReadString("value", false);
			this.maxLength = parser.ReadInt32("maxLength");
			this.version = parser.ReadInt32("version");
			this.userID = parser.ReadInt64("userID");
		}

		public bool ValidateFields()
		{
			// Only key and value are checked: the key must be non-empty, while an empty value
			// passes and only null fails.
			if (StringUtil.IsEmptyOrNull(this.key)
				|| this.value == null)
			{
				return false;
			}

			return true;
		}
	}
}
