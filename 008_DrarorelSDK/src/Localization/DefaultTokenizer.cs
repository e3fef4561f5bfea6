/*
 * Stores token values in memory by key and raises OnKeyValueChanged with the key after each set.
 * Setting an existing key overwrites its value; getting a missing key returns null.
 */
using System;
using Drarorel.ClientSDK.Core;
using System.Collections.Generic;
using Drarorel.SDK.Utilities;

namespace Drarorel.SDK.Localization
{
    public class DefaultTokenizer : ITokenizer
    {
        public event Action<string> OnKeyValueChanged;

        private readonly Dictionary<string, string> data =
            new Dictionary<string, string>();

        public DefaultTokenizer()
        {
        }

        public string GetTokenValue(string key)
        {
            string value;
            data.TryGetValue(key, out value);
            return value;
        }

        public void SetTokenValue(string key, string value)
        {
            data[key] = value;
            Helpers.Dispatch(OnKeyValueChanged, key);
        }
    }
}
