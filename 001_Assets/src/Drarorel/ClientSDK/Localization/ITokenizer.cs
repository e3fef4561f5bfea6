using System;

namespace Drarorel.ClientSDK.Localization
{
    /// <summary>
    /// Supplies values for {token} placeholders; OnKeyValueChanged names a token whose value changed.
    /// </summary>
    public interface ITokenizer
    {
        string GetTokenValue(string key);
        event Action<string> OnKeyValueChanged;
    }
}
