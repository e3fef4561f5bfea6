/*
 * Stores tokens in memory by key. A lookup of a missing key returns null, and each set overwrites
 * the value and raises the change event with the key.
 */
using System;
using System.Collections.Generic;
using Drarorel.ClientSDK.Core;

namespace Drarorel.ClientSDK.Localization
{
    public class DefaultTokenizer : ITokenizer
    {
        readonly Dictionary<string, string> data = new Dictionary<string, string>();

        #region ITokenizer implementation

        public event Action<string> OnKeyValueChanged;

        public string GetTokenValue(string key)
        {
            string val;
            // TryGetValue leaves val null for a missing key; a null key throws
            // ArgumentNullException.
            data.TryGetValue(key, out val);
            return val;
        }

        public void SetTokenValue(string key, string value)
        {
            data[key] = value;
            // The event is raised on every set, even when the new value equals the old one.
            Helpers.Dispatch(OnKeyValueChanged, key);
        }

        #endregion
    }
}
