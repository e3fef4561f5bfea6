/*
 * Looks up a token's value by key and raises a string-carrying event when a key's value changes.
 */
using System;
namespace Drarorel.SDK.Localization
{
    public interface ITokenizer
    {
        string GetTokenValue(string key);
        event Action<string> OnKeyValueChanged;
    }
}
