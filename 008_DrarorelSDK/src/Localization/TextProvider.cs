/*
 * Localization provider that exposes translated text and language selection by delegating to the
 * static TranslationManager. OnInit and OnUpdateSettings pass the provider settings to
 * TranslationManager.OnProviderInit, and init is timed and reported to analytics. The static
 * helpers register and unregister ILocalizeInternal listeners, save a downloaded language table
 * through TranslationStorage, and build the path of the local language files. The language
 * properties read TranslationManager state on every access, so they show updates made elsewhere,
 * for example by DefaultTextStateHandler after a download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Drarorel.Diagnostics;
using Drarorel.Runtime.Services;
using Drarorel.SDK.Localization.Internal;
using Drarorel.SDK.Providers;
using Drarorel.SDK.Providers.Localization;
using Drarorel.SDK.Localization.StateHandling;
using Drarorel.Utilities;
using Drarorel.Collections;
using Drarorel.Multiplayer.Games;
using Drarorel.SDK.Localization;
using UnityEngine;
using Drarorel.Context.Game;
using Drarorel.Context;
using Drarorel;
using Drarorel.Principal;
using Drarorel.Providers;
using Drarorel.SDK.Runtime;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.SDK.Utilities;
using Drarorel.SDK.Providers.Analytics;
using Drarorel.Providers.Models;

namespace Drarorel.SDK.Localization
{
    /// <summary>
    /// Text provider.
    /// 
    ///  Local language files are found in Assets/Resources/Localization.
    ///  
    ///  Variable tokens:
    ///  
    ///  {MESSAGE_VAR1?VARIABLE NAME}
    ///  - Here MESSAGE_VAR1 is the 'key' whose value selects the case.
    ///  
    ///  {PROGRESS_COMPLETED?0:zero|1:one|2:two|default:few}
    ///  - Here PROGRESS_COMPLETED depends on the object we use to replace. Example if we pass in '5' (integer), 'few' is output by the text provider.
    ///  
    /// </summary>
    [ProviderEditor]
    [Provider(true, "Localization", "TextProvider", forceInitializationType: ProviderForceInitializationType.UserNotLoggedIn)]
    [ProviderRegistration(null, typeof(ITextProvider))]
    public class TextProvider : ProviderBase<TextProviderSettings>, ITextProvider
    {
        #region Public variables
        /// <summary>
        /// Extension of local language files, given without a leading dot.
        /// </summary>
        internal const string LOCALIZATION_FILE_EXTENSION = "txt";
        #endregion

        #region Constructors and destructors

        public TextProvider() : base()
        {
  
        }

        #endregion

        #region Public methods

        public static void Register(ILocalizeInternal localizeInternal)
        {
            TranslationManager.Register(localizeInternal);
        }

        public static void UnRegister(ILocalizeInternal localizeInternal)
        {
            TranslationManager.Unregister(localizeInternal);
        }

        /// <summary>
        /// vc itself must not be null; a null or empty table is not saved.
        /// </summary>
        public static void SaveLocalLanguage(string languageCode, VersionedContent<CustomTable> vc)
        {
            if (CustomTable.IsNotNullOrEmpty(vc.Value))
            {
                // The table is stored in its string form.
                TranslationStorage.SaveLocalLanguage(languageCode, vc.Value.ToString());
            }
        }

        public static string GetLocalizationFilesPath()
        {
            // Joins the process working directory, RESOURCES_RELATIVE_PATH and LANGUAGE_PATH, so
            // the result depends on Environment.CurrentDirectory when called.
            return IOUtils.CombinePath(
                IOUtils.CombinePath(Environment.CurrentDirectory, RESOURCES_RELATIVE_PATH),
                LANGUAGE_PATH
                );
        }

        #endregion

        internal const string RESOURCES_RELATIVE_PATH = "Assets/Resources";
        internal const string LANGUAGE_PATH = "Localization/";

        #region ITextProvider implementation

        public event Action<string> OnLanguageChanged;

        protected override bool MainThreadRequired
        {
            // Reports that this provider needs the main thread; OnInit reads
            // UnityEngine.Application state.
            get { return true; }
        }

        public LanguageSource DefaultLanguage
        {
            get
            {
               return TranslationManager.DefaultLanguageSource;
            }
        }

        public Drarorel.Collections.Collection<string> AvailableLanguages
        {
            get {
                return TranslationManager.availableLanguageCodes;
            }
        }

        /// <summary>
        /// Returns the same collection as AvailableLanguages.
        /// </summary>
        public Drarorel.Collections.Collection<string> AvailableLanguagesInConfig
        {
            get
            {
                return TranslationManager.availableLanguageCodes;
            }
        }

        public string CurrentLanguageCode
        {
            get
            {
                return TranslationManager.CURRENT_LANGUAGE_CODE;
            }
        }

        public LanguageSource CurrentLanguage
        {
            get
            {
                return TranslationManager.CurrentLanguageSource;
            }
        }

        protected override void OnInit()
        {
            // Times only the TranslationManager setup; the duration is reported in whole
            // milliseconds.
            Stopwatch sw = Stopwatch.Start();
            TranslationManager.OnProviderInit(settings);

            // Analytics are skipped only in the editor outside play mode.
            if (!Application.isEditor || Application.isPlaying)
            {
                long duration = Convert.ToInt64(sw.ToDuration().TotalMilliseconds);
                // The event also carries the language code that TranslationStorage holds as
                // selected.
                ProviderContainer.Get<AnalyticsProviderBase>().LogInitialization("texts-inited", duration, TranslationStorage.getSelectedLanguageCode(), true, null);
            }

            // Reports success once setup returns; an exception from OnProviderInit leaves this
            // line unreached.
            InitFinished(true, null);
        }

        protected override void OnUpdateSettings(TextProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);
            // The base class handles the update first, then TranslationManager is reinitialized
            // with the new settings before the field is replaced.
            TranslationManager.OnProviderInit(newSettings);
            settings = newSettings;
        }

        public bool HasTranslation(string key)
        {
            // A key counts as translated when its text, with tokens applied, is non-empty, so a
            // key whose value is empty reports false.
            return GetText(key).IsNotNullOrEmpty();
        }

        public string GetText(string key, bool tokenize = true, Dictionary<string, string> localTokenValues = null)
        {
            // Local token values are wrapped in TranslationTokens and resolved together with the
            // key by TranslationManager.
            return TranslationManager.GetText(key, TranslationTokens.Create(localTokenValues));
        }

        public bool ChangeLanguage(string languageCode)
        {
            // Returns TranslationManager's result for the language switch.
            return TranslationManager.SetLanguage( languageCode);
        }

        #endregion
    }

}
