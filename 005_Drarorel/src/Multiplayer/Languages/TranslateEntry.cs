/*
 * Holds a translation's text with its change time and the changing user's ID, read-only after
 * construction, and writes and reads them under the keys modified, userID and text.
 */
using System;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Languages
{
	/// <summary>
	/// One translated text with the time it was changed and the user who changed it.
	/// </summary>
	public class TranslateEntry : Serializable
	{
		private DateTime modified;
		private long userID;
		private string text;

		public TranslateEntry() { }

		public TranslateEntry(DateTime modified, long userID, string text)
		{
			this.modified = modified;
			this.userID = userID;
			this.text = text;
		}

		public DateTime Modified
		{
			get { return this.modified; }
		}

		public long UserID
		{
			get { return this.userID; }
		}

		public string Text
		{
			get { return this.text; }
		}

		/// <summary>
		/// Serialize and Deserialize must use the same three keys; renaming one on one side leaves
		/// the other unable to read it.
		/// </summary>
		public override void Serialize(Builder builder)
		{
			builder.Write("modified", this.modified);
			builder.Write("userID", this.userID);
			builder.Write("text", this.text);
		}

		public override void Deserialize(Parser parser)
		{
			this.modified = parser.ReadDateTime("modified");
			this.userID = parser.ReadInt64("userID");
			this.text = parser.ReadString("text");
		}
	}
}
