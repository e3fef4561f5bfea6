/*
 * Keeps the loaded translation tables, picks which language to show and feeds strings to
 * registered text components. Loading starts from a config text asset in Resources and
 * per-language text files; during play, values persisted in PlayerPrefs take precedence. A
 * language is then chosen and, in play mode, refreshed from the server, and the result is cached
 * back into PlayerPrefs. GetText looks in the current language, then the default one, and
 * otherwise returns the key itself. When a language is swapped or a token value changes, the
 * affected LocalizableText objects localize again and OnLanguageChanged is raised.
 */
using Drarorel.ClientSDK.Core;
using Drarorel.ClientSDK.Localization.Internal;
using Drarorel.Diagnostics;
using Drarorel.Context.Game;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Runtime.Services;
using Drarorel.Multiplayer.Games;
using Drarorel.Runtime;
using System;
using System.Collections.Generic;
using Drarorel.Collections;
using System.IO;
using Drarorel.Context;
using Drarorel.Data.Persisted;

namespace Drarorel.ClientSDK.Localization
{
	public class TextManager : Singleton<TextManager>, ITextManagerInternal
	{
		private const string LANGUAGE_SECTION = "Language";
		private const string DEFAULT_LANGUAGE_VALUE = "DefaultLanguageValue";
		private const string SELECTED_LANGUAGE_VALUE = "SelectedLanguageValue";
		private const string DEFAULT_LANGUAGE_VERSION_KEY = "DefalutLanguageVersionKey";
		private const string SELECTED_LANGUAGE_VERSION_KEY = "SelectedLanguageVersionKey";
		private const string DEFAULT_LANGUAGE_CACHE_KEY = "DefalutLanguageCacheKey";
		private const string SELECTED_LANGUAGE_CACHE_KEY = "SelectedLanguageCacheKey";
		private const string AVAILABLE_LANGUAGE_LIST_KEY = "AvailableLanguageListKey";

		private const string TAG = "TextManager";

		/// <summary>
		/// Texts that re-render on language or token changes. AddText fills this set, and in edit
		/// mode localizeAll rebuilds it from the scene.
		/// </summary>
		private HashSet<LocalizableText> localizableTexts;

		private string systemLanguageCode;
		private string defaultLanguageCode;
		private bool debugMode;

		/// <summary>
		/// Codes that received a LanguageSource in LoadLanguages, or the list passed to
		/// UpdateSettings; isLanguageSupported checks against this list.
		/// </summary>
		private List<string> availableLanguages;
		/// <summary>
		/// Codes read from PlayerPrefs or the config before any file is loaded. LoadLanguages adds
		/// every one of them to availableLanguages, even codes with no local file.
		/// </summary>
		private List<string> availableLanguagesInConfig;

		private LanguageSource currentLanguage;
		private LanguageSource defaultLanguage;

		/// <summary>
		/// Sources keyed by language code. TryToInstantiateLanguage or a server response can
		/// replace any entry, which is why currentLanguage is re-read from here after a download.
		/// </summary>
		private Dictionary<string, LanguageSource> languages;
		private ITokenizer tokenizer;

		private const string LOCALIZATION_FILE_EXTENSION = "txt";
        private const string RESOURCES_RELATIVE_PATH = "Assets/Resources";
		private const string LANGUAGE_PATH = "Localization/";
		public const string LANGUAGE_CONFIG_PATH = "Localization/languageConfig";
		public const string EN_KEYCODE = "en";

		public event Action<LanguageSource> OnLanguageChanged;

		/// <summary>
		/// LoadLanguages runs before localizableTexts is created, so a localizeAll call made during
		/// that load may find the set null and skip it. Timing is reported only outside the editor
		/// or in play mode.
		/// </summary>
		public TextManager()
		{
			var stopwatch = Stopwatch.Start();

			systemLanguageCode = LocalizationUtils.ToLanguageCode(UnityEngine.Application.systemLanguage);
			tokenizer = new DefaultTokenizer();

			LoadLanguages(false);

			localizableTexts = new HashSet<LocalizableText>();

			if (!UnityEngine.Application.isEditor || UnityEngine.Application.isPlaying)
			{
				long elapsedMs = Convert.ToInt64(stopwatch.ToDuration().TotalMilliseconds);
				AnalyticHelpers.LogInitialization("texts-inited", elapsedMs, getSelectedLanguageCode(), true);
			}
		}

		LanguageSource ITextManagerInternal.DefaultLanguage
		{
			get { return defaultLanguage; }
		}

		LanguageSource ITextManagerInternal.CurrentLanguage
		{
			get { return currentLanguage; }
		}

		string ITextManagerInternal.DefaultLanguageCode
		{
			get { return defaultLanguageCode; }
		}

		void ITextManagerInternal.LocalizeAll()
		{
			localizeAll();
		}

		void ITextManagerInternal.LocalizeAll(string key)
		{
			localizeAll(key);
		}

		List<string> ITextManagerInternal.AvailableLanguagesInConfig
		{
			get { return availableLanguagesInConfig; }
		}

		List<string> ITextManagerInternal.AvailableLanguages
		{
			get { return availableLanguages; }
		}

		/// <summary>
		/// If the given default is not in the new list, the default falls back to "en". The list
		/// and default code are then persisted, a language is selected with a server fetch, and
		/// every text is localized again.
		/// </summary>
		void ITextManagerInternal.UpdateSettings(string defaultLanguageCode, List<string> availableLanguages, bool debugMode = false)
		{
			this.debugMode = debugMode;
			this.defaultLanguageCode = defaultLanguageCode;
			this.availableLanguages = availableLanguages;

			if (!isLanguageSupported(defaultLanguageCode))
			{
				this.defaultLanguageCode = defaultLanguageCode = TextManager.EN_KEYCODE;
				Logger.WriteDebug(TAG, "Incorrect Default language set");
			}

			storeAvailableLanguages(availableLanguages);

			storeDefaultLanguageCode(defaultLanguageCode);

			SelectAvailableLanguage(true);

			Logger.WriteDebug(TAG, "SetDefaultLanguage " + defaultLanguageCode);
			localizeAll();
		}

		/// <summary>
		/// Each TryToInstantiateLanguage call makes that language current, so the last code in the
		/// collection ends up current. The cast succeeds only if the argument is a
		/// List&lt;string&gt; at runtime.
		/// </summary>
		void ITextManagerInternal.UpdateLanguages(Collection<string> modifiedLanguages)
		{
			foreach (var item in (List<string>)modifiedLanguages)
			{
				TryToInstantiateLanguage(item, true);
				Logger.WriteDebug(TAG, "UpdateLanguages: " + item);
			}
		}

		void ITextManagerInternal.AddText(LocalizableText t)
		{
			localizableTexts.Add(t);
		}

		void ITextManagerInternal.RemoveAllTexts()
		{
			localizableTexts.Clear();
		}

		void ITextManagerInternal.RemoveText(LocalizableText t)
		{
			localizableTexts.Remove(t);
		}

		ITokenizer ITextManagerInternal.GetCurrentTokenizer()
		{
			return tokenizer;
		}

		void ITextManagerInternal.ReloadLanguages()
		{
			LoadLanguages(true);
		}

		/// <summary>
		/// True when the config text asset loads from Resources; LoadLanguages throws without it.
		/// </summary>
		public static bool IsLanguageConfigAvailable()
		{
			var config = UnityEngine.Resources.Load<UnityEngine.TextAsset> (LANGUAGE_CONFIG_PATH);

			return (config != null); 
		}

		/// <summary>
		/// Builds the working directory plus Assets/Resources/Localization/, the folder whose
		/// assets GetLocalLanguage loads through Resources.
		/// </summary>
		public static string GetLocalizationFilesPath()
		{
			return IOUtils.CombinePath(IOUtils.CombinePath(Environment.CurrentDirectory, RESOURCES_RELATIVE_PATH), LANGUAGE_PATH);
		}

		/// <summary>
		/// In edit mode, with an instance present, the set is rebuilt from every LocalizableText in
		/// the scene, so texts that never called AddText are included too. The null check covers
		/// calls made before the constructor creates the set.
		/// </summary>
		private void localizeAll()
		{
			if (!UnityEngine.Application.isPlaying && Singleton<TextManager>.IsInstanced)
			{
				localizableTexts = new HashSet<LocalizableText>(UnityEngine.Object.FindObjectsOfType<LocalizableText>());
			}

			if (localizableTexts != null)
			{
				localizableTexts.ForEach(x =>
				{
					((ILocalizeInternal)x).OnLocalize();
				});
			}
		}

		/// <summary>
		/// Refreshes only texts whose key equals the given key, such as each key listed under a
		/// changed token in tokenToKeys.
		/// </summary>
		private void localizeAll(string key)
		{
			var localizing = localizableTexts.FindAll(x =>
			{
				return ((ILocalizeInternal)x).GetKey() == key;
			});

			localizing.ForEach(x =>
			{
				((ILocalizeInternal)x).OnLocalize();
			});
		}

		// Load local language
		private CustomTable GetLocalLanguage(string languageId)
		{
			// Resources paths have no extension, so languageId "de" loads the text asset at
			// Localization/de. Null means no such asset exists.
			var jsonFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(LANGUAGE_PATH + languageId);

			if (jsonFile == null) {
				return null;
			} else {
				return CustomTable.Parse(jsonFile.text);
			}
		}


		/// <summary>
		/// Returns null outside play mode and when nothing has been stored yet, which makes
		/// LoadLanguages fall back to the config list. The stored value is a serialized CustomList
		/// string.
		/// </summary>
		private List<string> getAvailableLanguages()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return null;
			}

			var result = ContextContainer.SettingsManager.GetString(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, AVAILABLE_LANGUAGE_LIST_KEY, string.Empty);

			if (result != string.Empty)
			{
				var list = CustomList.Parse(result);

				return list.ToList<string>();
			}

			return null;
		}

		/// <summary>
		/// Every PlayerPrefs setter below returns without writing outside play mode, and every
		/// getter returns an empty string or 0. Edit-mode loading therefore uses only the config
		/// and local files.
		/// </summary>
		private void storeAvailableLanguages(List<string> list)
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			var result = new CustomList(list).ToString();

			ContextContainer.SettingsManager.Add(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, AVAILABLE_LANGUAGE_LIST_KEY, result);
		}

		private string getSelectedLanguageCode()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return string.Empty;
			}

			return ContextContainer.SettingsManager.GetString(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, SELECTED_LANGUAGE_VALUE, string.Empty);
		}

		private void storeSelectedLanguageCode(string languageCode)
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			ContextContainer.SettingsManager.Add(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, SELECTED_LANGUAGE_VALUE, languageCode);
		}

		private string getDefaultLanguageCode()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return string.Empty;
			}

			return ContextContainer.SettingsManager.GetString(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, DEFAULT_LANGUAGE_VALUE, string.Empty);
		}

		private void storeDefaultLanguageCode(string languageCode)
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			ContextContainer.SettingsManager.Add(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, DEFAULT_LANGUAGE_VALUE, languageCode);
		}

		private int getDefaultLanguageVersion()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return 0;
			}

			return ContextContainer.SettingsManager.GetInt32(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, DEFAULT_LANGUAGE_VERSION_KEY, 0);
		}

		private void storeDefaultLanguageVersion(int key)
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			ContextContainer.SettingsManager.Add(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, DEFAULT_LANGUAGE_VERSION_KEY, key);
		}

		private int getSelectedLanguageVersion()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return 0;
			}

			return ContextContainer.SettingsManager.GetInt32(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, SELECTED_LANGUAGE_VERSION_KEY, 0);
		}

		private void storeSelectedLanguageVersion(int key)
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			ContextContainer.SettingsManager.Add(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, SELECTED_LANGUAGE_VERSION_KEY, key);
		}

		/// <summary>
		/// Requires availableLanguages to be set, which LoadLanguages or UpdateSettings does.
		/// </summary>
		private bool isLanguageSupported(string languageCode)
		{
			return availableLanguages.Contains(languageCode);
		}

		/// <summary>
		/// A single cache slot holds raw strings for whichever non-default language was last
		/// downloaded. The default language has its own slot, written by storeDefaultLanguage.
		/// </summary>
		private void storeSelectedLanguage(string rawData)
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			ContextContainer.SettingsManager.Add(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, SELECTED_LANGUAGE_CACHE_KEY, rawData);
		}

		private string getSelectedLanguage()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return string.Empty;
			}
			return ContextContainer.SettingsManager.GetString(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, SELECTED_LANGUAGE_CACHE_KEY, string.Empty);
		}

		private void storeDefaultLanguage(string rawData)
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return;
			}
			ContextContainer.SettingsManager.Add(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, DEFAULT_LANGUAGE_CACHE_KEY, rawData);
		}

		private string getDefaultLanguage()
		{
			if (!UnityEngine.Application.isPlaying)
			{
				return string.Empty;
			}
			return ContextContainer.SettingsManager.GetString(ProviderTypes.PlayerPrefs, LANGUAGE_SECTION, DEFAULT_LANGUAGE_CACHE_KEY, string.Empty);
		}

		/// <summary>
		/// If no source has loaded yet, LoadLanguages(false) runs first. With debugMode on, a key
		/// found only in the default language gets "_No translation in selected language" appended.
		/// A key missing everywhere, such as "menu.play", comes back as "menu.play_No translation".
		/// </summary>
		public string GetText(string key, bool tokenize = true, Dictionary<string, string> localTokenValues = null)
		{
			if (languages == null || currentLanguage == null)
			{
				// if some step is wrong the whole things crashes
				// the editor may fail initialization of Localization so load it here and hope for the best
				LoadLanguages(false);
			}

			var result = string.Empty;

			if (currentLanguage.HasTranslation(key))
			{
				result = currentLanguage.GetTranslation(key, tokenize, localTokenValues);
			}
			else if (defaultLanguage.HasTranslation(key))
			{
				result = defaultLanguage.GetTranslation(key, tokenize, localTokenValues);
				if(debugMode)
				{
					result += "_No translation in selected language";
				}
			}
			else
			{
				result = key;
				if(debugMode)
				{
					result += "_No translation";
				}
			}

			return result;
		}

		public bool HasTranslationInDefault(string key)
		{
			return defaultLanguage.HasTranslation(key);
		}

		public bool HasTranslation(string key)
		{
			return currentLanguage.HasTranslation(key);
		}

		/// <summary>
		/// With rememberLanguage false, the language switches without changing the stored
		/// selection. changeSelectedLanguage true makes the server request send version 0 rather
		/// than a cached version.
		/// </summary>
		public void ChangeLanguage(string languageCode, bool rememberLanguage = true)
		{
			if (rememberLanguage)
			{
				storeSelectedLanguageCode(languageCode);
			}
			TryToInstantiateLanguage(languageCode, true, true);
		}

		/// <summary>
		/// Applies the tokenizer to every loaded source and to sources created later. It then
		/// subscribes so that token changes trigger localization again.
		/// </summary>
		public void SetTokenizer(ITokenizer tokenizer)
		{
			this.tokenizer = tokenizer;

			if (languages != null)
			{
				languages.ForEach(x =>
				{
					x.tokenizer = tokenizer;
				});
			}

			tokenizer.OnKeyValueChanged += OnTokenValueChanged;
		}

		/// <summary>
		/// The current language's tokenToKeys maps a token to the keys that use it, so only those
		/// texts are refreshed. A token with no entry refreshes every text.
		/// </summary>
		private void OnTokenValueChanged(string tokenKey)
		{
			if (currentLanguage != null)
			{
				List<string> affectedKeys;

				currentLanguage.tokenToKeys.TryGetValue(tokenKey, out affectedKeys);

				if (affectedKeys != null)
				{
					foreach (var item in affectedKeys)
					{
						localizeAll(item);
					}
				}
				else
				{
					localizeAll();
				}
			}
		}

		/// <summary>
		/// Resets languages first. If ApplicationManager.Main is still null, it returns with the
		/// dictionary empty and the current and default sources unchanged.
		/// </summary>
		private void LoadLanguages(bool reload)
		{
			languages = new Dictionary<string, LanguageSource>();

			if (ApplicationManager.Main == null)
			{
				// We want to load up the editor config, and it might be that ApplicationManager is yet to be loaded, so
				// return here and skip loading up the config values. The point is that editor is going to call this when
				// ApplicationManager is loaded properly.
				return;
			}

			var languageConfig = UnityEngine.Resources.Load<UnityEngine.TextAsset> (LANGUAGE_CONFIG_PATH);

            if (languageConfig == null)
            {
                throw new Exception("File Localization/languageConfig is not present. It should always be available.");
            }


			var config = languageConfig != null ? CustomTable.Parse(languageConfig.text) : new CustomTable();

			// The default code comes from PlayerPrefs, else the config's DefaultLanguage, else
			// "en". The available list likewise prefers PlayerPrefs over the config's
			// AvailableLanguages.
			defaultLanguageCode = getDefaultLanguageCode();

			if (defaultLanguageCode == string.Empty)
			{
				defaultLanguageCode = config.GetString("DefaultLanguage") ?? TextManager.EN_KEYCODE;
			}

			availableLanguagesInConfig = getAvailableLanguages();

			if(availableLanguagesInConfig == null)
			{
				var list = config.GetList("AvailableLanguages");
				availableLanguagesInConfig = (list != null) ? list.ToList<string>() : new List<string>();
			}

			availableLanguages = new List<string>();



			// A code with no local file still gets an entry and stays available. It reuses the
			// English table under its own code, so "de" without a de asset shows English text with
			// Code "de". If English is missing too, the table is empty.
			foreach (var availableLanguageId in availableLanguagesInConfig)
			{
				CustomTable newLanguage = GetLocalLanguage(availableLanguageId);

                if (newLanguage == null)
                {
					Logger.WriteWarning(TAG, "Language " + availableLanguageId + " is not present. Please update from server.");
                    var english = GetLocalLanguage(TextManager.EN_KEYCODE);
                    if (english == null)
                    {
                        Logger.WriteWarning(TAG, "English is not present. Something is really wrong.");
                        languages[availableLanguageId] = new LanguageSource(tokenizer, new CustomTable())
                        {
                            Code = availableLanguageId
                        };
                    }
                    else
                    {
                        languages[availableLanguageId] = new LanguageSource(tokenizer, english)
                        {
                            Code = availableLanguageId
                        };
                    }
                        
                }
				else
				{
                    languages[availableLanguageId] = new LanguageSource(tokenizer, newLanguage)
                    {
                        Code = availableLanguageId
                    };
                }

				availableLanguages.Add(availableLanguageId);
			}

			// With no codes at all, an empty "en" source becomes both default and current, so
			// lookups have something to query. Otherwise, a default missing from the list throws.
			if (availableLanguages.Count == 0)
			{
				defaultLanguageCode = EN_KEYCODE;
				defaultLanguage = currentLanguage = languages[defaultLanguageCode] = new LanguageSource(tokenizer, new CustomTable())
				{
					Code = defaultLanguageCode
				};
				availableLanguages.Add(defaultLanguageCode);
				availableLanguagesInConfig = availableLanguages;
			}
			else if(!isLanguageSupported(defaultLanguageCode))
			{
				throw new Exception("Error in local language config: Default language is not available");
			}

			defaultLanguage = languages[defaultLanguageCode];

			// Selects a language without server access. Texts are localized again here only when
			// reloading.
			SelectAvailableLanguage(false);

			if(reload)
			{
				localizeAll();
			}

		}

		/// <summary>
		/// Replaces the dictionary entry for languageCode with a fresh source and makes it current,
		/// even for codes missing from availableLanguages. In edit mode only the local file is
		/// used, and texts localize again at once.
		/// </summary>
		private void TryToInstantiateLanguage(string languageCode, bool remote, bool changeSelectedLanguage = false)
		{
			// If we're not playing use local one always
			if (!UnityEngine.Application.isPlaying)
			{
				CustomTable language = GetLocalLanguage(languageCode) ?? new CustomTable();

				currentLanguage = languages[languageCode] = new LanguageSource(tokenizer, language)
				{
					Code = languageCode
				};  

				if (currentLanguage.Code == defaultLanguageCode)
				{
					defaultLanguage = currentLanguage;
				}

				localizeAll();

				Helpers.Dispatch(OnLanguageChanged, currentLanguage);
				return;
			}

			// In play mode the table comes from the PlayerPrefs cache first. That is the default
			// slot for the default code and the shared selected slot otherwise. Then it tries the
			// local file, then the English file, then an empty table.
			var isDefaultLanguage = languageCode == defaultLanguageCode;
			var rawData = isDefaultLanguage ? getDefaultLanguage() : getSelectedLanguage();         
			CustomTable lang = rawData != string.Empty ? CustomTable.Parse(rawData) : GetLocalLanguage(languageCode);

            if (lang == null)
            {
                lang = GetLocalLanguage(EN_KEYCODE);
            }

            if (lang == null)
            {
                lang = new CustomTable();
            }

			currentLanguage = languages[languageCode] = new LanguageSource(tokenizer, lang) { Code = languageCode };


			if (isDefaultLanguage)
			{
				defaultLanguage = currentLanguage;
			}

			// Listeners hear of the change before any text is localized again. Texts refresh here
			// only through the server callback or a later localizeAll call from elsewhere.
			Helpers.Dispatch(OnLanguageChanged, currentLanguage);

			if (!remote)
			{
				return;
			}

			// The response handler has already replaced languages[languageCode], so the current
			// and default sources are re-read before texts refresh and the event fires again. This
			// runs only on success.
			GetLocalizedStringsFromServer(languageCode, changeSelectedLanguage, (c) =>
			{
				currentLanguage = languages[languageCode];
				if (isDefaultLanguage)
				{
					defaultLanguage = currentLanguage;
				}

				localizeAll();

				Helpers.Dispatch(OnLanguageChanged, currentLanguage);
			});
		}

		/// <summary>
		/// Priority is the stored selection, then the system language if available, then the
		/// default, but only when nothing is current yet. The stored code is not checked against
		/// the list. The default branch fetches from the server even when remote is false.
		/// </summary>
		private void SelectAvailableLanguage(bool remote)
		{
			var selectedLanguageCode = getSelectedLanguageCode ();

			Logger.WriteDebug( "SelectAvailableLanguage" ,"selectedLanguageCode(" + selectedLanguageCode + ") systemLanguageCode(" + systemLanguageCode + ") defaultLanguageCode{"+defaultLanguageCode+")" );
			if (selectedLanguageCode != string.Empty)
			{
				TryToInstantiateLanguage(selectedLanguageCode, remote);
			}
			else if (isLanguageSupported(systemLanguageCode))
			{
				TryToInstantiateLanguage(systemLanguageCode, remote);
			}
			else if (currentLanguage == null)
			{
				Logger.WriteWarning(TAG, "System language is not supported, reverting to default language");
				TryToInstantiateLanguage(defaultLanguageCode, true);
			}
		}

		/// <summary>
		/// Needs a game context with a session ID; otherwise it logs and invokes failed. The
		/// request key is "strings-" plus the code, for example "strings-fr". It sends the cached
		/// version for that slot, or 0 when the selected language is being changed.
		/// </summary>
		private void GetLocalizedStringsFromServer(string languageCode, bool changeSelectedLanguage, Action<VersionedContent<CustomTable>> success = null, Action failed = null)
		{
			var gameContext = InstanceProvider.TryGet<IGameContext>();
			if (gameContext != null && !string.IsNullOrEmpty(gameContext.SessionID))
			{
				int version = 0;
				var isDefaultLanguage = languageCode == defaultLanguageCode;
				if (!changeSelectedLanguage)
				{
					version = isDefaultLanguage ? getDefaultLanguageVersion() : getSelectedLanguageVersion();
				}

				var items = new ContentVersion("strings-" + languageCode, version);
                ServiceProvider.Get<IApplicationService>().GetStrings(items, args =>
                {
                    if (args.HasError == true)
                    {
                        UnityEngine.Debug.LogError("Result is null for language=" + languageCode);
                        Logger.WriteError(TAG, "Result is null for language=" + languageCode + ". Please check server supported languages!");
                        Helpers.Dispatch(failed);
                        return;
                    }


                    // An empty result counts as unchanged content, so the source is rebuilt from
                    // the cached raw string in the matching slot.
                    if (args.Result == null || args.Result.Value == null)
                    {
                        Logger.WriteDebug(TAG, "No version change for " + languageCode + ": " + version);
                        var lang = CustomTable.Parse(isDefaultLanguage ? getDefaultLanguage() : getSelectedLanguage());
                        languages[languageCode] = new LanguageSource(tokenizer, lang) { Code = languageCode };
                    }
                    else
                    {
                        Logger.WriteDebug(TAG, args.ToString());

                        var raw = args.Result.Value.ToString();

                        // New content and its version go into the default slot or the shared
                        // selected slot, so the next request can send that version.
                        if (isDefaultLanguage)
                        {
                            storeDefaultLanguageVersion(args.Result.Version);
                            storeDefaultLanguage(raw);
                        }
                        else
                        {
                            storeSelectedLanguageVersion(args.Result.Version);
                            storeSelectedLanguage(raw);
                        }


                        var json = CustomTable.Parse(raw);
                        languages[languageCode] = new LanguageSource(tokenizer, json) { Code = languageCode };
                    }

                    // success receives args.Result, which can be null on the unchanged path.
                    Helpers.Dispatch(success, args.Result);
                    return;
                });

			}
			else
			{
				Logger.WriteError(TAG, "User is not connected, won't download texts.");
				Helpers.Dispatch(failed);
			}
		}
	}
}
