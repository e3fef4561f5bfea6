/*
 * Expands tokens inside translated text. A plain token {name} is replaced by its value. A token
 * {name?cases} picks one case by the value of name. A value is looked up first in the language
 * data and then in the caller's tokens. A value that itself contains tokens is expanded again with
 * the same inputs. Failures do not throw during expansion: an unresolved name becomes "[name]", a
 * malformed case token becomes "[error:...]", and no matching case gives "[error]".
 * GetTokenVarName, used to build the token index, throws on a malformed token instead.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Drarorel;
using Drarorel.SDK.Localization;
using Drarorel.SDK.Localization.Internal;
using Drarorel.SDK.Utilities;
using Drarorel.Utilities;

namespace Drarorel.SDK.Localization.Internal
{
    internal static class LocalizationUtils
    {
        public const char TOKEN_START = '{';
        public const char TOKEN_END = '}';
        public const string TOKEN_VAR_SEGMENT = "?";
        public const char TOKEN_VAR_SEGMENT_CHAR = '?';
        public const char TOKEN_VAR_CASES = '|';
        public const string TOKEN_DEFAULT_CASE = "default";

        /// <summary>
        /// Inside the braces, only word characters, '/', ',', '?', ':' and '|' are allowed.
        /// "{count}" matches; "{a b}" does not and stays literal text.
        /// </summary>
        private const string TOKEN_REGEX_STRING = @"\{[\w/,?:|0-9]*\}";
        public static Regex TokenRegex = new Regex(TOKEN_REGEX_STRING);

        internal static string TranslateWithTokens(string text, LanguageSource languageSource, TranslationTokens tokens)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return TokenRegex.Replace(text, x =>
            {
                // Strips the braces: "{n?1:one}" becomes "n?1:one".
                var varSegment = x.Value.Substring(1, x.Value.Length - 2);
                return ProcessVarSegment(varSegment, languageSource, tokens);
            });
        }

        private static string ProcessVarSegment(string aVarSegment, LanguageSource languageSource, TranslationTokens tokens)
        {
            string value = null;

            var isVarSegment = aVarSegment.ContainsPtr(TOKEN_VAR_SEGMENT);
            if (isVarSegment)
            {
                // Exactly one '?' is allowed. "n?1:one|default:many" splits into ["n",
                // "1:one|default:many"]; two or more give the error marker.
                var varSegments = new List<string>(aVarSegment.Split(TOKEN_VAR_SEGMENT_CHAR));

                // !id != 0?ID is not 0:ID is 0
                if (varSegments.Count != 2)
                    return "[error:" + aVarSegment + "]";

                // The value may be null. It then matches no case key, so SelectCase falls through
                // to the default case.
                value = GetTokenValue(varSegments[0], languageSource, tokens);

                var varCases = new List<string>(varSegments[1].ToString().Split(TOKEN_VAR_CASES));

                return SelectCase(varCases, value);
            }

            value = GetTokenValue(aVarSegment, languageSource, tokens);
            if (value != null)
            {
                // if token value is a token itself there may be variable segments inside
                if (TokenRegex.IsMatch(value))
                    return TranslateWithTokens(value, languageSource, tokens);
                return value;
            }
            // An unresolved name stays visible in brackets, for example "[count]".
            return "[" + aVarSegment + "]";
        }

        private static string GetTokenValue(string tokenKey, LanguageSource languageSource, TranslationTokens tokens)
        {
            object value = null;

            // A key that exists in the language data takes precedence over a caller-supplied token
            // of the same name.
            if (languageSource.HasTranslation(tokenKey))
                value = languageSource.TryGetTranslation(tokenKey);
            if (value == null && tokens != null)
                tokens.TryGetValue(tokenKey, out value);

            return value == null ? null : value.ToString();
        }

        public static string GetTokenVarName(string tokenText)
        {
            // remove token delimiters
            tokenText = tokenText.Substring(1, tokenText.Length - 2);

            var isVarSegment = tokenText.ContainsPtr(TOKEN_VAR_SEGMENT);
            if (isVarSegment)
            {
                var splitted = new List<string>(tokenText.Split(TOKEN_VAR_SEGMENT_CHAR));
                // Unlike ProcessVarSegment, which returns an error marker, a token with more than
                // one '?' throws here.
                if (splitted.Count != 2)
                    throw new Exception("Bad token definition: " + tokenText);
                return splitted[0].ToString();
            }

            return tokenText;
        }

        private static string SelectCase(List<string> cases, string value)
        {
            // preprocess cases
            var processesdCases = cases.Select(x => x.Split(':'));

            string result = null;
            foreach (var kase in processesdCases)
            {
                // One case may list several comma-separated keys: "1,2:few" matches value "1" or
                // "2". A case without ':' never matches.
                var keys = kase[0].Split(',');
                var foundKey = keys.Find(x => x == value);

                if (foundKey != null && kase.Length > 1)
                    return kase[1];
            }

            if (result == null)
            {
                // Only a case whose whole key text equals "default" counts as the fallback. With
                // no such case the result is "[error]".
                var defaultCase = processesdCases.Find(x => x[0] == TOKEN_DEFAULT_CASE);
                if (defaultCase != null && defaultCase.Length > 1)
                    result = defaultCase[1];
            }


            return result == null ? "[error]" : result;
        }


        public const string UNKNOWN_LANG_CODE = "unknown";
    }
}
