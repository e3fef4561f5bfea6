namespace Drarorel.ClientSDK.Localization.Internal
{
    using Drarorel.ClientSDK.Core;
    using Drarorel.Collections;
    using Drarorel.Diagnostics;
    using Drarorel.SDK.Utilities;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Language source contains source raw data, source tokenizer
    /// which substitute values to tokens, token to keys mapping
    /// and a hashset of keys which require token substitution.
    /// </summary>
    public class LanguageSource
    {
        /// <summary>
        /// class tag
        /// </summary>
        public const string TAG = "TextManager LanguageSource";

        /// <summary>
        /// character to denote the start of a token (this will be removed from the string while being processed)
        /// </summary>
        public const char TOKEN_START = '{';

        /// <summary>
        /// character to denote the end of a token (this will be removed from the string while being processed)
        /// </summary>
        public const char TOKEN_END = '}';

        /// <summary>
        /// character to denote the start of a variable segment
        /// </summary>
        public const char TOKEN_VAR_SEGMENT = '?';

        /// <summary>
        /// character to delineate variable cases
        /// </summary>
        public const char TOKEN_VAR_CASES = '|';

        /// <summary>
        /// the default case of a variable case list
        /// </summary>
        public const string TOKEN_DEFAULT_CASE = "default";

        /// <summary>
        /// Regular expression to catch tokens
        /// </summary>
        private const string TOKEN_REGEX_STRING = @"\{[\w/,?:|0-9]*\}";

        /// <summary>
        /// delimiter used to separate keys in dynamic language source
        /// </summary>
        public const char DELIMITER = '/';

        /// <summary>
        /// Compiled token regular expression
        /// </summary>
        private static System.Text.RegularExpressions.Regex tokenRegex;

        /// <summary>
        /// language code. Should be ISO standard ex. 'en' not 'English'
        /// </summary>
        public string Code;

        /// <summary>
        /// tokenizer processes localized string for tokens, "variables", and provides
        /// text for those tokens.
        /// </summary>
        public ITokenizer tokenizer;

        /// <summary>
        /// Mapping from token name to parent keys in source table.
        /// Used to invalidate translations
        /// </summary>
        public readonly Dictionary<string, List<string>> tokenToKeys;

        /// <summary>
        /// hashset of keys that translate to text which requires token substitution
        /// </summary>
        private readonly Dictionary<string, bool> keyIsWithToken;

        /// <summary>
        /// the source data. The indexer expects hierarchy to be separated by dot furthermore dot used as part of key has to be escaped by [.]
        /// Note: The source may be a Dictionary<string, string> instead of string depending on the platform generated for. This is an
        /// issue as we are really just looking for strings in order to replace tokens.  Tokens are never in binary/json structure format.
        /// </summary>
        public LanguageSource(ITokenizer tokenizer, CustomTable table)
        {
            // A null table is rejected at once, because the token mapping below flattens it
            // immediately.
            if (table == null)
            {
                throw new Exception("Attempt to create language with source == null");
            }

            this.rawSource = table;
            this.tokenizer = tokenizer;

            //Generate token lookup tables here 
            this.tokenToKeys = new Dictionary<string, List<string>>();
            this.keyIsWithToken = new Dictionary<string, bool>();

            this.GenerateTokenToKeysMapping();
        }

        //Cache the regex constructor to save on resource creation
        static LanguageSource()
        {
            // Built once per type and shared by every instance, so all sources use the same token
            // pattern.
            tokenRegex = new System.Text.RegularExpressions.Regex(TOKEN_REGEX_STRING);
        }

        /// <summary>
        /// Get the raw translation source
        /// </summary>
        public CustomTable rawSource { get; private set; }

        /// <summary>
        /// Generate a mapping from each token to source entries containing this token.
        /// </summary>
        private void GenerateTokenToKeysMapping()
        {
            // Both tables are rebuilt from scratch on every call, so each edit costs a full
            // flatten and regex pass over the whole table.
            this.tokenToKeys.Clear();
            this.keyIsWithToken.Clear();

            Dictionary<string, string> flatTranslationSource = CollectionHelpers.Flatten(rawSource);

            //Walk through every source entry to find tokens (cannot be done with linq until we get rid of anonymous classes)
            foreach (KeyValuePair<string, string> kv in flatTranslationSource)
            {
                // Flattened keys use dots and bracket escapes, while lookups use '/', so brackets
                // are dropped and dots become the delimiter; a key "menu.[a.b]" becomes
                // "menu/a/b", losing the escaped dot.
                string key = kv.Key.Replace("[", string.Empty).Replace("]", string.Empty).Replace(".", DELIMITER.ToString());

                //Check if this is an augmented string
                CollectionHelpers.ForEach(tokenRegex.Matches(kv.Value), (object x) =>
                    {
                        List<string> keys;
                        // Each regex match is a whole token including its braces, and
                        // GetTokenVarName strips them, so "{count?1:one|default:many}" is filed
                        // under "count" and "{name}" under "name".
                        this.tokenToKeys.TryGetValue(GetTokenVarName(((System.Text.RegularExpressions.Match)(x)).Value), out keys);
                        if (keys == null)
                        {
                            List<string> keyList = new List<string>();
                            this.tokenToKeys[this.GetTokenVarName(((System.Text.RegularExpressions.Match)(x)).Value)] = keyList;
                            keys = keyList;
                        }

                        keys.Add(key);
                        // A key lands in this set only when at least one token matched, so
                        // untokenized entries skip regex replacement in GetTranslation.
                        this.keyIsWithToken[key] = true;
                    });
            }
        }

        /// <summary>
        /// Prepares for lookup by generating translation parts if needed
        /// </summary>
        /// <param name="term">Key to find in table</param>
        /// <returns>Translation part if found; null otherwise</returns>
        public string GetTranslation(string term, bool tokenize = true, Dictionary<string, string> localTokenValues = null)
        {
            // try and fetch a simple text entry
            string translation = this.TryGetTranslation(term);
            if (translation != null)
            {
                // Check if this source entry is an augmented string and process if so
                bool translationHasToken = this.keyIsWithToken.ContainsKey(term) || localTokenValues != null;
                return tokenize && translationHasToken ? this.TranslateWithTokens(translation, localTokenValues) : translation;
            }
            else
            {
                // Here translation is null, so a missing term always yields null, never an error
                // marker.
                return translation;
            }
        }

        /// <summary>
        /// Determines if exists.
        /// </summary>
        /// <returns><c>true</c> if exists; otherwise, <c>false</c>.</returns>
        /// <param name="term">Term.</param>
        public bool HasTranslation(string term)
        {
            // This runs full token substitution just to test presence, so a tokenized entry costs
            // a substitution pass here.
            return GetTranslation(term) != null;
        }

        /// <summary>
        /// Assigns a translation with appropriate key
        /// </summary>
        public void SetTranslation(string term, string value)
        {
            var key = term.Split(DELIMITER);
            rawSource.Add(key, value);

            // SetTranslation and AddKey rebuild the token maps, while AddNode and RemoveNode leave
            // them unchanged.
            GenerateTokenToKeysMapping();
        }

        /// <summary>
        /// Translates text with token or variable substitution depending on token type
        /// </summary>
        /// <param name="text">Source</param>
        /// <returns>Translated text</returns>
        private string TranslateWithTokens(string text, Dictionary<string, string> localTokenValues)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return tokenRegex.Replace(text, x => {
                // Strips the surrounding braces: "{name}" gives "name".
                string tokenValue = x.Value.Substring(1, x.Value.Length - 2);
                return this.ProcessVarSegment(tokenValue, localTokenValues);
            });
        }

        /// <summary>
        /// Processes the variable segment.
        /// </summary>
        /// <returns>The variable segment.</returns>
        /// <param name="aVarSegment">A variable segment.</param>
        private string ProcessVarSegment(string aVarSegment, Dictionary<string, string> localTokenValues)
        {
            string varValue = null;

            // Handle the case of a single variable or token
            bool containsVarSegment = aVarSegment.Has(TOKEN_VAR_SEGMENT);
            if (!containsVarSegment)
            {
                varValue = GetTokenValue(aVarSegment, localTokenValues);
                if (varValue != null)
                {
                    // A resolved value that itself holds tokens is expanded recursively; an entry
                    // that refers to itself through tokens never terminates.
                    if (tokenRegex.IsMatch(varValue))
                    {
                        return TranslateWithTokens(varValue, localTokenValues);
                    }
                    else
                    {
                        return varValue;
                    }
                }
                else
                {
                    // Unresolved tokens render as their name in square brackets, so "{score}" with
                    // no value shows "[score]".
                    return "[" + aVarSegment + "]";
                }
            }

            // Handle the case of a variable case list
            var tokenComponents = new List<string>(aVarSegment.Split(TOKEN_VAR_SEGMENT));
            // Exactly one '?' is allowed; "a?b?c" splits into 3 parts and renders as an error
            // marker rather than throwing.
            if (tokenComponents.Count != 2)
            {
                return "[error:" + aVarSegment + "]";
            }

            // Select a case by variable, using default if none matches
            varValue = GetTokenValue(tokenComponents[0], localTokenValues);
            // A null value matches no case, so selection falls through to the default case.
            if (varValue == null)
            {
                Logger.WriteWarning(TAG, "Global variable for " + aVarSegment + " not found, default value will be used");
            }

            var cases = new List<string>(tokenComponents[1].ToString().Split(TOKEN_VAR_CASES));
            return this.SelectCase(cases, varValue);
        }


        /// <summary>
        /// Gets the token value either from a local or a global dictionary
        /// </summary>
        /// <returns>The token value.</returns>
        /// <param name="tokenKey">Key.</param>
        private string GetTokenValue(string tokenKey, Dictionary<string, string> localTokenValues)
        {
            string varValue = null;
            // Order of lookup is table entry, then caller-supplied local values, then the
            // tokenizer; a table key shadows a local value of the same name.
            if (HasTranslation(tokenKey))
            {
                varValue = TryGetTranslation(tokenKey);
            }

            // try the local token dictionary next to find token/variable value
            if (varValue == null && localTokenValues != null)
            {
                localTokenValues.TryGetValue(tokenKey, out varValue);
            }

            // Try global variables last
            if (varValue == null)
            {
                varValue = GetVariableValue(tokenKey);
            }

            return varValue;
        }

        /// <summary>
        /// Gets the variable or value name contained within the given token text
        /// </summary>
        /// <returns>The token value name.</returns>
        /// <param name="tokenText">Token text.</param>
        private string GetTokenVarName(string tokenText)
        {
            // Handle the case of a single variable or token
            tokenText = tokenText.Substring(1, tokenText.Length - 2);

            bool containsVarSegment = tokenText.Has(TOKEN_VAR_SEGMENT);
            if (!containsVarSegment)
            {
                return tokenText;
            }

            // Handle the case of a variable case list, returning the variable part
            var tokenComponents = new List<string>(tokenText.Split(TOKEN_VAR_SEGMENT));
            // Unlike ProcessVarSegment, a malformed token here throws, and since this runs while
            // building the maps, one bad entry makes construction or any edit fail.
            if (tokenComponents.Count != 2)
            {
                throw new Exception("Bad token definition: " + tokenText);
            }

            return tokenComponents[0].ToString();
        }

        /// <summary>
        /// Selects a string part from the given case list by the given variable value. If no
        /// case matches the variable value, the default case string part is returned.
        /// </summary>
        /// <returns>The case.</returns>
        /// <param name="cases">Cases.</param>
        /// <param name="value">Value.</param>
        private string SelectCase(List<string> cases, string value)
        {
            string defaultCase = null;

            // Each case is "values:text"; "1,2:few" splits into ["1,2", "few"]. A case without ':'
            // has no element 1 and is skipped.
            var caseComponents = CollectionHelpers.Select(cases, (string x) => { return x.Split(':'); });
            caseComponents.ForEach((string[] x) => { return; });


            // Select the case where the values contain the given variable's value
            foreach (var comp in caseComponents)
            {
                // Comma lists match any listed value: "1,2:few" matches value "1" or "2", compared
                // as exact strings.
                string[] values = comp[0].Split(',');

                string caseMatch = CollectionHelpers.Find(values, (string v) => { return v == value; });
                if (caseMatch != null && comp.Length > 1)
                {
                    // Cases are tried in order and the first match wins, even if "default" appears
                    // earlier.
                    return comp[1];
                }
            }


            // Select the default case
            if (defaultCase == null)
            {
                var component = caseComponents.Find((string[] x) => { return x[0] == TOKEN_DEFAULT_CASE; });
                if (component != null && component.Length > 1)
                {
                    defaultCase = component[1];
                }
            }

            // With no match and no "default" case the placeholder "[error]" is returned.
            return defaultCase == null ? "[error]" : defaultCase;
        }

        /// <summary>
        /// Gets the value of the local variable with the given name.
        /// </summary>
        private string GetVariableValue(string aName)
        {
            return this.tokenizer.GetTokenValue(aName);
        }

        /// <summary>
        /// Try and fetch a simple text entry mapped with the given term
        /// </summary>
        private string TryGetTranslation(string term)
        {
            return this.rawSource.SelectString(term);
        }

        /// <summary>
        /// Adds the given key to the table
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        public void AddKey(string[] key, string value)
        {
            this.rawSource.Add(key, value);

            this.GenerateTokenToKeysMapping();
        }

        /// <summary>
        /// Removes the key.
        /// </summary>
        /// <param name="key">The key to remove.</param>
        public void RemoveKey(string[] key)
        {
            // The parent path is joined with '.', as SelectTable expects, unlike the '/' used for
            // term lookups.
            var parent = CollectionHelpers.Join(CollectionHelpers.SubArray(key, 0, key.Length - 1), '.');
            var parentTable = this.rawSource.SelectTable(parent);

            parentTable.Remove(CollectionHelpers.Last(key));

            this.GenerateTokenToKeysMapping();
        }

        /// <summary>
        /// Adds the node.
        /// </summary>
        /// <param name="key">Key.</param>
        public void AddNode(string[] key)
        {
            string newKey = CollectionHelpers.Last(key);
            CustomTable source = this.rawSource;

            key = CollectionHelpers.SubArray(key, 0, key.Length - 1).ToArray();

            foreach (string levelKey in key)
            {
                // Each intermediate level must already be a table; a missing or non-table level
                // gives null and the Add below throws.
                source = source[levelKey] as CustomTable;
            }

            source.Add(newKey, new CustomTable());
        }

        /// <summary>
        /// Removes the node.
        /// </summary>
        /// <param name="key">Key.</param>
        public void RemoveNode(string[] key)
        {
            string newKey = CollectionHelpers.Last(key);
            CustomTable source = this.rawSource;

            key = CollectionHelpers.SubArray(key, 0, key.Length - 1).ToArray();

            foreach (string levelKey in key)
            {
                source = source[levelKey] as CustomTable;
            }

            source.Remove(newKey);
        }
    }
}
