/*
 * Extends a translatable entry with a list of further translate entries, which are serialized
 * after the base fields under the key translates.
 */
using System;
using Drarorel.Collections;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Languages
{
	/// <summary>
	/// Represents a generic string translatable entry.
	/// </summary>
	public class LanguageEntry : TranslateEntry
	{
		/// <summary>
		/// No constructor sets this list, so it stays null until Deserialize assigns it.
		/// </summary>
		private Collection<TranslateEntry> translates;

		public LanguageEntry() { }

		public LanguageEntry(DateTime modified, long userID, string text)
			: base(modified, userID, text)
		{ }

		public override void Serialize(Builder builder)
		{
			base.Serialize(builder);

			builder.WriteCollection<TranslateEntry>("translates", this.translates);
		}

		public override void Deserialize(Parser parser)
		{
			base.Deserialize(parser);

			this.translates = parser.ReadCollection<TranslateEntry>("translates");
		}
	}
}
