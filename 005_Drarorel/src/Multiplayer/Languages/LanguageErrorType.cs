/*
 * Declares serializable byte language error codes, from None (0) to Url (4).
 */
using System;

namespace Drarorel.Multiplayer.Languages
{
    /// <summary>
    /// Language error type.
    /// </summary>
    [Serializable]
    public enum LanguageErrorType : byte
    {
        None = 0,
        Error = 1,
        Keys = 2,
        Language = 3,
        Url = 4
    }
}
