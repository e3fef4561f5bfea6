/*
 * Localisation text provider: lists available and configured languages, exposes the current and
 * default language sources, looks up text by key with optional token replacement, switches
 * language and checks whether a key is translated.
 */
using Drarorel.Collections;
using Drarorel.SDK.Localization.Internal;
using System.Collections.Generic;

namespace Drarorel.Multiplayer.Providers.Models {
	public interface ITextProvider {
		Collection<string> AvailableLanguages { get; }
		Collection<string> AvailableLanguagesInConfig { get; }
		string CurrentLanguageCode { get; }
		LanguageSource CurrentLanguage { get; }
		LanguageSource DefaultLanguage { get; }

		string GetText(string key, bool tokenize = true, Dictionary<string,string> localTokenValues = null);
		bool ChangeLanguage(string languageCode);
		bool HasTranslation(string key);
	}
}
