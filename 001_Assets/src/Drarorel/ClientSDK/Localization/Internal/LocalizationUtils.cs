/*
 * Converts Unity SystemLanguage values to two-letter language codes through a lookup table filled
 * once in the static constructor, and writes a readable dump of a three-way diff to the debug log.
 * The table is built before the class is first used, so ToLanguageCode needs no setup call, and
 * after construction it is only read. LogDiff does not use the table: it only formats the base,
 * local and remote sources, the merged result, the conflicts and the statistics passed to it, and
 * modifies none of them.
 */
namespace Drarorel.ClientSDK.Localization.Internal
{
    using System.Collections.Generic;
    using System.Text;
    using Drarorel.ClientSDK.Core;
    using Drarorel.Diagnostics;
    using UnityEngine;

    /// <summary>
    /// Extends how we use Unity's SystemLanguage enum
    /// </summary>
    public static class LocalizationUtils
    {
        /// <summary>
        /// The representation for unknown language codes
        /// </summary>
        public const string UNKNOWN_LANG_CODE = "unknown";

        /// <summary>
        /// Defines mapping between Unity's SystemLanguage enum members and its corresponding ISO 2 alpha language code
        /// </summary>
        private static Dictionary<SystemLanguage, string> unityLanguageToCode;

        /// <summary>
        /// Initializes the <see cref="LocalizationUtils"/> class.
        /// Sets up the mapping between the SystemLanguage enum members and their ISO 2 alpha language code
        /// </summary>
        static LocalizationUtils()
        {
            // The mapping covers only the members listed; any other SystemLanguage member is
            // absent and converts to the unknown code.
            unityLanguageToCode = new Dictionary<SystemLanguage, string>();
            // Indexer assignment is used rather than Add, so a repeated member would overwrite its
            // earlier code instead of throwing; each entry maps one enum member to a lowercase
            // code, for example SystemLanguage.German to "de".
            unityLanguageToCode[SystemLanguage.Afrikaans] = "af";
            unityLanguageToCode[SystemLanguage.Arabic] = "ar";
            unityLanguageToCode[SystemLanguage.Basque] = "eu";
            unityLanguageToCode[SystemLanguage.Belarusian] = "be";
            unityLanguageToCode[SystemLanguage.Bulgarian] = "bg";
            unityLanguageToCode[SystemLanguage.Catalan] = "ca";
            unityLanguageToCode[SystemLanguage.Chinese] = "zh";
            unityLanguageToCode[SystemLanguage.Czech] = "cs";
            unityLanguageToCode[SystemLanguage.Danish] = "da";
            unityLanguageToCode[SystemLanguage.Dutch] = "nl";
            unityLanguageToCode[SystemLanguage.English] = "en";
            unityLanguageToCode[SystemLanguage.Estonian] = "et";
            unityLanguageToCode[SystemLanguage.Faroese] = "fo";
            unityLanguageToCode[SystemLanguage.Finnish] = "fi";
            unityLanguageToCode[SystemLanguage.French] = "fr";
            unityLanguageToCode[SystemLanguage.German] = "de";
            unityLanguageToCode[SystemLanguage.Greek] = "el";
            unityLanguageToCode[SystemLanguage.Hebrew] = "he";
            unityLanguageToCode[SystemLanguage.Hungarian] = "hu";
            unityLanguageToCode[SystemLanguage.Icelandic] = "is";
            unityLanguageToCode[SystemLanguage.Indonesian] = "id";
            unityLanguageToCode[SystemLanguage.Italian] = "it";
            unityLanguageToCode[SystemLanguage.Japanese] = "ja";
            unityLanguageToCode[SystemLanguage.Korean] = "ko";
            unityLanguageToCode[SystemLanguage.Latvian] = "lv";
            unityLanguageToCode[SystemLanguage.Lithuanian] = "lt";
            unityLanguageToCode[SystemLanguage.Norwegian] = "no";
            unityLanguageToCode[SystemLanguage.Polish] = "pl";
            unityLanguageToCode[SystemLanguage.Portuguese] = "pt";
            unityLanguageToCode[SystemLanguage.Romanian] = "ro";
            unityLanguageToCode[SystemLanguage.Russian] = "ru";
            unityLanguageToCode[SystemLanguage.SerboCroatian] = "sr";
            unityLanguageToCode[SystemLanguage.Slovak] = "sk";
            unityLanguageToCode[SystemLanguage.Slovenian] = "sl";
            unityLanguageToCode[SystemLanguage.Spanish] = "es";
            unityLanguageToCode[SystemLanguage.Swedish] = "sv";
            unityLanguageToCode[SystemLanguage.Thai] = "th";
            unityLanguageToCode[SystemLanguage.Turkish] = "tr";
            unityLanguageToCode[SystemLanguage.Ukrainian] = "uk";
            // Unknown is stored with the same constant that ToLanguageCode returns as its
            // fallback, so Unknown and any unmapped member give the same result.
            unityLanguageToCode[SystemLanguage.Unknown] = UNKNOWN_LANG_CODE;
            // Lookup is by key, so the position of an entry in this list has no effect on the
            // result.
            unityLanguageToCode[SystemLanguage.Vietnamese] = "vi";
        }

        /// <summary>
        /// Converts the given SystemLanguage enum member to its corresponding ISO 2 alpha code.
        /// The member 'Unknown' is converted to 'unknown'.
        /// </summary>
        /// <returns>The SystemLanguage's corresponding ISO 2 alpha language code</returns>
        /// <param name="lang">The SystemLanguage enum member to convert against </param>
        public static string ToLanguageCode(this SystemLanguage lang)
        {
            // Uses TryGetValue, so a language not registered above falls back to the unknown code.
            string code;
            return LocalizationUtils.unityLanguageToCode.TryGetValue(lang, out code) ? code : UNKNOWN_LANG_CODE;
        }

        /// <summary>
        /// Builds one multi-line text from every input and writes it as a single debug entry. Each
        /// dictionary is enumerated directly, so passing null for any of them throws before
        /// anything is logged.
        /// </summary>
        public static void LogDiff(
            Dictionary<string, string> baseSource,
            Dictionary<string, string> localSource,
            Dictionary<string, string> remoteSource,
            Dictionary<string, string> merged,
            Dictionary<string, DiffTool.ConflictReason> conflicts,
            DiffTool.Statistics statistics)
        {
            // One builder collects all sections, so the whole diff reaches the log in one call
            // rather than as separate lines.
            StringBuilder builder = new StringBuilder();

            builder.AppendLine("Base:");
            foreach (var kv in baseSource)
            {
                // Each entry becomes "key / value"; a base entry with key title and value Play
                // prints as "title / Play". Lines follow the dictionary's enumeration order, not a
                // sorted order.
                builder.AppendLine(kv.Key + " / " + kv.Value);
            }
            // The blank line after each section separates it from the next heading.
            builder.AppendLine();

            builder.AppendLine("Local:");
            foreach (var kv in localSource)
            {
                builder.AppendLine(kv.Key + " / " + kv.Value);
            }
            builder.AppendLine();

            builder.AppendLine("Remote:");
            foreach (var kv in remoteSource)
            {
                builder.AppendLine(kv.Key + " / " + kv.Value);
            }
            builder.AppendLine();

            builder.AppendLine("Merge:");
            foreach (var kv in merged)
            {
                builder.AppendLine(kv.Key + " / " + kv.Value);
            }
            builder.AppendLine();

            // Conflicts are keyed like the sources, but each value is a DiffTool.ConflictReason
            // rather than a translation string.
            builder.AppendLine("Conflicts:");
            foreach (var kv in conflicts)
            {
                // The reason is printed through its string conversion next to the conflicting key.
                builder.AppendLine(kv.Key + " / " + kv.Value);
            }
            builder.AppendLine();

            builder.AppendLine("Statistics:");

            // Counters are grouped by kind: unchanged entries, then changes, deletions and
            // additions, each as local, remote and same, with a blank line after each group.
            builder.AppendLine("NoChanges: " + statistics.NoChanges);
            builder.AppendLine();

            builder.AppendLine("LocalChanges: " + statistics.LocalChanges);
            builder.AppendLine("RemoteChanges: " + statistics.RemoteChanges);
            builder.AppendLine("SameChanges: " + statistics.SameChanges);
            builder.AppendLine();

            builder.AppendLine("LocalDeletions: " + statistics.LocalDeletions);
            builder.AppendLine("RemoteDeletions: " + statistics.RemoteDeletions);
            builder.AppendLine("SameDeletions: " + statistics.SameDeletions);
            builder.AppendLine();

            builder.AppendLine("LocalAdditions: " + statistics.LocalAdditions);
            builder.AppendLine("RemoteAdditions: " + statistics.RemoteAdditions);
            builder.AppendLine("SameAdditions: " + statistics.SameAdditions);
            builder.AppendLine();

            // The four conflict counters close the dump with no trailing blank line, since the
            // builder is logged right after them.
            builder.AppendLine("ConflictingChanges: " + statistics.ConflictingChanges);
            builder.AppendLine("ConflictingLocalDeletions: " + statistics.ConflictingLocalDeletions);
            builder.AppendLine("ConflictingRemoteDeletions: " + statistics.ConflictingRemoteDeletions);
            builder.AppendLine("ConflictingAdditions: " + statistics.ConflictingAdditions);

            // The complete text goes out as one debug message under the tag "Diff test".
            Logger.WriteDebug("Diff test", builder.ToString());
        }
    }
}
