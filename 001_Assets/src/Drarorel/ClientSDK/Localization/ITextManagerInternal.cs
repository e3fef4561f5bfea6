using System.Collections.Generic;
using Drarorel.ClientSDK.Localization.Internal;
using Drarorel.Collections;

namespace Drarorel.ClientSDK.Localization
{
    /// <summary>
    /// The members of TextManager meant for the SDK itself and the settings screens: loaded
    /// languages, registered texts and re-localizing them.
    /// </summary>
    public interface ITextManagerInternal
    {
        LanguageSource DefaultLanguage { get; }
        LanguageSource CurrentLanguage { get; }
        string DefaultLanguageCode { get; }
        List<string> AvailableLanguagesInConfig { get; }
        List<string> AvailableLanguages { get; }
        void LocalizeAll();
        void LocalizeAll(string key);
        void UpdateSettings(string defaultLanguageCode, List<string> availableLanguages, bool debugMode = false);
        void UpdateLanguages(Collection<string> modifiedLanguages);
        void AddText(LocalizableText t);
        void RemoveAllTexts();
        void RemoveText(LocalizableText t);
        ITokenizer GetCurrentTokenizer();
        void ReloadLanguages();
    }
}
