/*
 * Wraps a LanguageData and answers translation lookups, substituting token values through
 * LocalizationUtils. The constructor builds the token index once. That index maps each token
 * variable name to every key whose text uses it, and records which keys contain tokens. The index
 * is built only in the constructor, so later edits to LanguageData do not update it.
 * GetTranslation fetches the raw text and returns it as is, or passes it through
 * TranslateWithTokens when a TranslationTokens instance is supplied.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Drarorel.SDK.Localization.Internal;
using Drarorel.SDK.Utilities;
using Drarorel.Utilities;

namespace Drarorel.SDK.Localization.Internal
{
    public class LanguageSource
    {
        public const string TAG = "TextManager LanguageSource";
        public const char UNITY_UI_DELIMITER = '/';

        public string Code;

        public int version;

        public readonly Dictionary<string, List<string>> tokenToKeys;
        private readonly Dictionary<string, bool> keyIsWithToken;

        internal LanguageSource(LanguageData table, int version = 0)
        {
            // A null table is rejected here, so later lookups can call LanguageData without null
            // checks.
            if (table == null)
                throw new Exception("Attempt to create language with source == null");

            LanguageData = table;
            this.version = version;

            tokenToKeys = new Dictionary<string, List<string>>();
            keyIsWithToken = new Dictionary<string, bool>();

            GenerateTokenToKeysMapping();
        }

        public LanguageData LanguageData { get; private set; }

        private void GenerateTokenToKeysMapping()
        {
            tokenToKeys.Clear();
            keyIsWithToken.Clear();

            // Keys are joined with '/'. Square brackets are then stripped, so "[menu]/title" is
            // indexed as "menu/title".
            var flattened = LanguageData.GetFlattened(UNITY_UI_DELIMITER);

            foreach (var kvp in flattened)
            {
                var key = kvp.Key.Replace("[", string.Empty).Replace("]", string.Empty);
                LocalizationUtils.TokenRegex.Matches(kvp.Value).ForEach(x =>
                {
                    List<string> keys;
                    // The name drops the braces and any case list: "{count?1:one|default:many}"
                    // yields "count". A token with more than one '?' makes GetTokenVarName throw,
                    // which aborts construction.
                    var token = LocalizationUtils.GetTokenVarName(((Match)x).Value);
                    tokenToKeys.TryGetValue(token, out keys);
                    if (keys == null)
                    {
                        var newKeys = new List<string>();
                        tokenToKeys[token] = newKeys;
                        keys = newKeys;
                    }

                    // A key is added once per match, so a text that uses {n} twice lists its key
                    // twice under "n".
                    keys.Add(key);
                    keyIsWithToken[key] = true;
                });
            }
        }

        public string GetTranslation(string term, TranslationTokens tokens)
        {
            // A null or empty term returns null before any lookup.
            if (term.IsNullOrEmpty()) return null;

            var localization = TryGetTranslation(term);

            if (localization != null)
            {
                // Localize only if term has tokens or tokens if present
                var expectTokens = keyIsWithToken.ContainsKey(term) || tokens != null;
                return tokens != null && expectTokens
                    ? LocalizationUtils.TranslateWithTokens(localization, this, tokens)
                    : localization;
            }

            return localization;
        }

        public bool HasTranslation(string term)
        {
            // Passes null tokens, so no substitution runs. The result is true only when GetValue
            // finds a leaf value for term.
            return GetTranslation(term, null) != null;
        }

        public string TryGetTranslation(string term)
        {
            return LanguageData.GetValue(term);
        }
    }
}
