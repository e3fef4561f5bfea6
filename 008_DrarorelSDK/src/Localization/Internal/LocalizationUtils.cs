/*
 * Replaces brace tokens in translated text with values looked up first in a language source, then
 * in caller-supplied tokens. A plain token is replaced by its value, which is itself translated
 * again if it contains tokens. A token with '?' picks one of several '|'-separated cases by
 * comparing the looked-up value to each case's comma-separated labels. Unresolved tokens stay
 * visible as "[name]", "[error:segment]" or "[error]" instead of throwing; GetTokenVarName alone
 * throws, on a token with more than one '?'.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Drarorel.SDK.Utilities;

namespace Drarorel.SDK.Localization.Internal
{
    public static class LocalizationUtils
    {
      

        public static Regex TokenRegex;

        public const char TOKEN_START = '{';
        public const char TOKEN_END = '}';

        /// <summary>
        /// EX: {MESSAGE_VAR1?variable}
        /// </summary>
        public const char TOKEN_VAR_SEGMENT = '?';

        /// <summary>
        /// EX: {ACHIEVEMENT_COUNT?1:zero|one|10:ten}
        /// </summary>
        public const char TOKEN_VAR_CASES = '|';

        public const string TOKEN_DEFAULT_CASE = "default";

        /// <summary>
        /// Matches only braces around word characters, digits, '/', ',', '?', ':' and '|', so a
        /// token containing spaces, '-', '.' or nested braces is left as literal text.
        /// </summary>
        private const string TOKEN_REGEX_STRING = @"\{[\w/,?:|0-9]*\}";

        static LocalizationUtils()
        {
            TokenRegex = new Regex(TOKEN_REGEX_STRING);
        }

        public static string TranslateWithTokens(string text, LanguageSource languageSource, TranslationTokens tokens)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            return TokenRegex.Replace(text, x =>
            {
                // Drops the surrounding braces before parsing; "{A?1:one}" becomes "A?1:one".
                var varSegmentSubstring = x.Value.Substring(1, x.Value.Length - 2);
                return ProcessVarSegment(varSegmentSubstring, languageSource, tokens);
            });
        }

        private static string ProcessVarSegment(string aVarSegment, LanguageSource languageSource, TranslationTokens tokens)
        {
            string varValue = null;

            bool hasVariableCases = aVarSegment.Has(TOKEN_VAR_SEGMENT);
            
            // Selecting variable cases and updating final string
            if (hasVariableCases)
            {
                var segmentNameAndCases = new List<string>(aVarSegment.Split(TOKEN_VAR_SEGMENT));
                
                // More than one '?' gives more than two parts, as in "A?B?C", and renders as an
                // error marker.
                if (segmentNameAndCases.Count != 2)
                {
                    return "[error:" + aVarSegment + "]";
                }

                varValue = GetTokenValue(segmentNameAndCases[0], languageSource, tokens);

                // The case list after '?', such as "0:zero|1:one|default:few", split into single
                // cases.
                var cases = new List<string>((segmentNameAndCases[1]).ToString().Split(TOKEN_VAR_CASES));

                return SelectCase(cases, varValue);               
            }
            else
            {
                varValue = GetTokenValue(aVarSegment, languageSource, tokens);

                if (varValue != null)
                {
                    // Values that contain tokens are expanded recursively with the same source and
                    // tokens.
                    return TokenRegex.IsMatch(varValue)
                        ? TranslateWithTokens(varValue, languageSource, tokens)
                        : varValue;
                }
            }

            // Reached only when a plain token has no value, leaving "[KEY]" in the output.
            return "[" + aVarSegment + "]";
        }

        private static string GetTokenValue(string tokenKey, LanguageSource languageSource, TranslationTokens tokens)
        {
            object value = null;
           
            // The language source takes priority; caller tokens are consulted only when it gives
            // no non-null value and tokens were supplied.
            if(languageSource.HasTranslation(tokenKey))
                value = languageSource.TryGetTranslation(tokenKey);

            if(value == null && tokens != null)
                tokens.TryGetValue(tokenKey, out value);
                
            // Any object value is rendered with ToString; null stays null so callers can tell that
            // a value is missing.
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// Returns the variable name of a token that still has its braces: "{COUNT?1:one}" gives
        /// "COUNT" and "{NAME}" gives "NAME". Text shorter than two characters makes Substring
        /// throw.
        /// </summary>
        public static string GetTokenVarName(string tokenText)
        {
            // Drops the leading and the trailing character.
            tokenText = tokenText.Substring(1, tokenText.Length - 2);

            if (tokenText.Has(TOKEN_VAR_SEGMENT))
            {
                var segmentNameAndCases = new List<string>(tokenText.Split(TOKEN_VAR_SEGMENT));

                if (segmentNameAndCases.Count != 2)
                {
                    throw new Exception("Bad token definition: " + tokenText);
                }

                return segmentNameAndCases[0].ToString();
            }

            return tokenText;
        }

        /// <summary>
        /// Each case is "labels:text" with comma-separated labels. The first case with a label
        /// equal to the value and a text part wins; otherwise the "default" case's text is used,
        /// and otherwise "[error]". With value "5" and "0:zero|1:one|2:two|default:few", no label
        /// matches and "few" is returned; with case "1,21:one", value "21" returns "one".
        /// </summary>
        private static string SelectCase(List<string> cases, string value)
        {
            string actionValue = null;

            List<string[]> splitCases = cases.Select(x => x.Split(':'));

            foreach (var item in splitCases)
            {
                var c = item[0].Split(',');

                // Labels match by exact string equality, so "05" does not match label "5", and a
                // null value matches no label.
                var result = c.Find(x => x == value);

                // Only the part after the first ':' is returned, so "1:a:b" yields "a".
                if(result != null && item.Length > 1)
                {
                    // A case without ':' has only one part and is skipped.
                    return item[1];
                }
            }

            if (actionValue == null)
            {
                // The default case is found only when the whole part before ':' is exactly
                // "default", with no other labels.
                var defaultCase = splitCases.Find(x => x[0] == TOKEN_DEFAULT_CASE);

                if (defaultCase != null && defaultCase.Length > 1)
                {
                    actionValue = defaultCase[1];
                }
            }

            return actionValue == null ? "[error]" : actionValue;
        }
    }
}
