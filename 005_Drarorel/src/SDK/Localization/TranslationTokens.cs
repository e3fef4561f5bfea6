/*
 * Holds token values by name for translation expansion, built on SyncTable<string, object>. Both
 * Create overloads return null rather than an empty table when IsNullOrEmpty holds for the input.
 * The string overload copies its values into an object-valued dictionary first.
 */
using System.Collections.Generic;
using Drarorel.Collections;
using Drarorel.Utilities;

namespace Drarorel.SDK.Localization
{
    public class TranslationTokens : SyncTable<string, object>
    {
        public TranslationTokens()
        { }

        public TranslationTokens(IDictionary<string, object> dictionary)
            : base(dictionary)
        { }

        public static TranslationTokens Create(Dictionary<string, object> localTokenValues)
        {
            if (localTokenValues.IsNullOrEmpty())
                return null;
            return new TranslationTokens(localTokenValues);
        }

        public static TranslationTokens Create(Dictionary<string, string> localTokenValues)
        {
            if (localTokenValues.IsNullOrEmpty())
                return null;

            // A copy is needed because the base constructor takes IDictionary<string, object>, not
            // a string-valued dictionary.
            var vals = new Dictionary<string, object>();
            foreach (var kvp in localTokenValues)
            {
                vals.Add(kvp.Key, kvp.Value);
            }
            return new TranslationTokens(vals);
        }
    }
}
