using System.IO;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Multiplayer.Games;
using Drarorel.SDK.Localization.Internal;

namespace Drarorel.SDK.Localization
{
    /// <summary>
    /// Keeps the selected language and the downloaded strings (with their content version) in
    /// the local settings, and writes language files for the Resources folder.
    /// </summary>
    public static class TranslationStorage
    {
        private const string LANGUAGE_SECTION = "Language";
        private const string SELECTED_LANGUAGE_VALUE = "SelectedLanguageValue";
        private const string CACHE_KEY_PREFIX = "Cache_";

        public static string getSelectedLanguageCode()
        {
            return ContextContainer.LocalSettings.GetString(LANGUAGE_SECTION, SELECTED_LANGUAGE_VALUE, string.Empty);
        }

        public static void setSelectedLanguageCode(string languageCode)
        {
            ContextContainer.LocalSettings.Add(LANGUAGE_SECTION, SELECTED_LANGUAGE_VALUE, languageCode);
        }

        /// <summary>
        /// 0 when nothing is cached, so the whole table is asked for.
        /// </summary>
        public static int getCachedLanguageVersion(string languageCode)
        {
            var cached = GetCachedLanguage(languageCode);
            return cached != null ? cached.Version : 0;
        }

        public static CachedLanguage GetCachedLanguage(string languageCode)
        {
            return ContextContainer.LocalSettings.GetValue<CachedLanguage>(LANGUAGE_SECTION, CACHE_KEY_PREFIX + languageCode, null);
        }

        public static void Store(string languageCode, VersionedContent<CustomTable> content)
        {
            var cached = new CachedLanguage { Keycode = languageCode, Version = content.Version, Payload = content.Value };
            ContextContainer.LocalSettings.Add(LANGUAGE_SECTION, CACHE_KEY_PREFIX + languageCode, cached);
        }

        /// <summary>
        /// Writes the strings as the language's file under Assets/Resources/Localization.
        /// </summary>
        public static void SaveLocalLanguage(string languageCode, string content)
        {
            var folder = TextProvider.GetLocalizationFilesPath();
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, languageCode + "." + TextProvider.LOCALIZATION_FILE_EXTENSION), content);
        }
    }
}
