/*
 * Pairs a section id and a mode id into one identifier whose text form is the two joined by a
 * slash, as in "s1/hard". Instances are built either from the two parts or by parsing that text,
 * and they cannot be changed afterwards.
 */
using System;
using Drarorel.Utilities;

namespace Drarorel.Multiplayer.Games
{
	#region GameSectionModeIdentifier

	public class GameSectionModeIdentifier
	{
		/// <summary>
		/// Shared instance with every field null, which IsUndefined reports as undefined.
		/// </summary>
		public static readonly GameSectionModeIdentifier Empty = new GameSectionModeIdentifier();

		private readonly string value;
		private readonly string sectionID;
		private readonly string modeID;

		private GameSectionModeIdentifier()
		{ }

		private GameSectionModeIdentifier(string value, string levelID, string modeID)
		{
			this.value = value;
			this.sectionID = levelID;
			this.modeID = modeID;
		}

		public GameSectionModeIdentifier(string levelID, string modeID)
			: this(null, levelID, modeID)
		{
			this.value = levelID + '/' + modeID;
		}

		public static GameSectionModeIdentifier Parse(string value, bool throwEx = true)
		{
			var split = value == null ? null : value.Split('/');

			// Exactly one slash is required: "a/b/c" or "ab" fail, while "a/" passes with an empty
			// mode id that IsUndefined then flags.
			if (split == null || split.Length != 2)
			{
				if (throwEx)
				{
					throw new ArgumentException(string.Format("Invalid format of {0} '{1}'!", "ActivityLevelModeIdentifier", value));
				}

				return null;
			}

			// The caller's string is kept as the text form, so ToString returns it unchanged.
			return new GameSectionModeIdentifier(value, split[0], split[1]);
		}

		public static bool IsUndefined(GameSectionModeIdentifier value)
		{
			return value == null || StringUtil.IsNullOrEmpty(value.SectionID) || StringUtil.IsNullOrEmpty(value.ModeID);
		}

		public static string ToString(GameSectionModeIdentifier value)
		{
			return value == null ? null : value.ToString();
		}

		public static string ToLevelModeString(GameSectionModeIdentifier value)
		{
			return value == null ? null : value.sectionID + '/' + value.modeID;
		}

		public int Index
		{
			get { return this.value.ToHashCode(true); }
		}

		public string SectionID
		{
			get { return this.sectionID; }
		}

		public string ModeID
		{
			get { return this.modeID; }
		}

		public override string ToString()
		{
			return this.value;
		}
	}

	#endregion
}
