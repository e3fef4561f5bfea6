using System;
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Diagnostics;
using Drarorel.Runtime;
using Drarorel.Runtime.StateHandling;
using Drarorel.SDK.Localization.Internal;
using Drarorel.SDK.Providers.Localization;
using UnityEngine;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.SDK.Localization
{
    /// <summary>
    /// Holds the default and the current language for the text provider and re-localizes the
    /// registered texts when either changes. Languages come from the downloaded cache first, then
    /// from the files in Resources/Localization; Localization/languageConfig names the default
    /// and the available languages.
    /// </summary>
    public static class TranslationManager
    {
        private const string TAG = "TranslationManager";
        public const string LANGUAGE_CONFIG_PATH = "Localization/languageConfig";
        public const string EN_KEYCODE = "en";

        private static readonly List<ILocalizeInternal> localizables = new List<ILocalizeInternal>();
        private static string defaultLanguageCode;

        internal static Collection<string> availableLanguageCodes = new Collection<string>();

        public static string CURRENT_LANGUAGE_CODE { get; private set; }

        public static LanguageSource DefaultLanguageSource { get; private set; }

        public static LanguageSource CurrentLanguageSource { get; private set; }

        public static void Register(ILocalizeInternal localizeInternal)
        {
            if (!localizables.Contains(localizeInternal))
            {
                localizables.Add(localizeInternal);
            }
        }

        public static void Unregister(ILocalizeInternal localizeInternal)
        {
            localizables.Remove(localizeInternal);
        }

        /// <summary>
        /// Reads the language config and selects the stored language, else the default one.
        /// </summary>
        public static void OnProviderInit(TextProviderSettings settings)
        {
            var configAsset = Resources.Load<TextAsset>(LANGUAGE_CONFIG_PATH);
            var config = configAsset != null ? CustomTable.Parse(configAsset.text) : new CustomTable();

            defaultLanguageCode = config.GetString("DefaultLanguage") ?? EN_KEYCODE;
            availableLanguageCodes = new Collection<string>();
            var codes = config.GetList("AvailableLanguages");
            if (codes != null)
            {
                foreach (var code in codes)
                {
                    availableLanguageCodes.Add(code.ToString());
                }
            }
            if (!availableLanguageCodes.Contains(defaultLanguageCode))
            {
                availableLanguageCodes.Add(defaultLanguageCode);
            }

            DefaultLanguageSource = LoadLanguage(defaultLanguageCode);

            var selected = TranslationStorage.getSelectedLanguageCode();
            if (string.IsNullOrEmpty(selected) || !availableLanguageCodes.Contains(selected))
            {
                selected = defaultLanguageCode;
            }
            CURRENT_LANGUAGE_CODE = selected;
            CurrentLanguageSource = selected == defaultLanguageCode ? DefaultLanguageSource : LoadLanguage(selected);

            LocalizeAll();
        }

        /// <summary>
        /// The current language's text, else the default language's, else the key itself.
        /// </summary>
        public static string GetText(string key, TranslationTokens tokens)
        {
            if (CurrentLanguageSource != null && CurrentLanguageSource.HasTranslation(key))
            {
                return CurrentLanguageSource.GetTranslation(key, tokens);
            }
            if (DefaultLanguageSource != null && DefaultLanguageSource.HasTranslation(key))
            {
                return DefaultLanguageSource.GetTranslation(key, tokens);
            }
            return key;
        }

        /// <summary>
        /// Switches to an available language, remembers it and asks for its latest strings.
        /// Returns false for an unknown language or the one already current.
        /// </summary>
        public static bool SetLanguage(string languageCode)
        {
            if (languageCode == CURRENT_LANGUAGE_CODE || !availableLanguageCodes.Contains(languageCode))
            {
                return false;
            }

            TranslationStorage.setSelectedLanguageCode(languageCode);
            CURRENT_LANGUAGE_CODE = languageCode;
            CurrentLanguageSource = languageCode == defaultLanguageCode ? DefaultLanguageSource : LoadLanguage(languageCode);
            LocalizeAll();

            var textStateHandler = InstanceProvider.TryGet<ITextStateHandler>();
            if (textStateHandler != null)
            {
                textStateHandler.OnSelectedLanguageChanged(languageCode, TimeSpan.Zero);
            }
            return true;
        }

        /// <summary>
        /// Takes downloaded strings into use when they belong to the default or the current language.
        /// </summary>
        public static void OnStringsUpdated(string languageCode, int version, LanguageSource languageSource)
        {
            Logger.WriteDebug(TAG, "Strings updated: " + languageCode + " v" + version);
            if (languageCode == defaultLanguageCode)
            {
                DefaultLanguageSource = languageSource;
            }
            if (languageCode == CURRENT_LANGUAGE_CODE)
            {
                CurrentLanguageSource = languageSource;
            }
            LocalizeAll();
        }

        private static LanguageSource LoadLanguage(string languageCode)
        {
            var cached = TranslationStorage.GetCachedLanguage(languageCode);
            if (cached != null && CustomTable.IsNotNullOrEmpty(cached.Payload))
            {
                return new LanguageSource(LanguageData.FromReadOnlyLanguage(cached.Payload), cached.Version) { Code = languageCode };
            }

            var asset = Resources.Load<TextAsset>(TextProvider.LANGUAGE_PATH + languageCode);
            var table = asset != null ? CustomTable.Parse(asset.text) : null;
            if (table == null)
            {
                Logger.WriteWarning(TAG, "Language " + languageCode + " is not present.");
                table = new CustomTable();
            }
            return new LanguageSource(LanguageData.FromReadOnlyLanguage(table)) { Code = languageCode };
        }

        private static void LocalizeAll()
        {
            // A copy, because a text may unregister itself while it is being localized.
            foreach (var item in localizables.ToArray())
            {
                if (item.Destroyed)
                {
                    localizables.Remove(item);
                }
                else
                {
                    item.OnLocalize();
                }
            }
        }
    }
}
