namespace Drarorel.ClientSDK.Core
{
    /// <summary>
    /// String helpers of the client SDK.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// True when the text contains the character.
        /// </summary>
        public static bool Has(this string value, char character)
        {
            return value.IndexOf(character) >= 0;
        }
    }
}
