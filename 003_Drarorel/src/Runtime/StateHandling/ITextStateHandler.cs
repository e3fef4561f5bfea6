using System;

using Drarorel.Collections;

namespace Drarorel.Runtime.StateHandling
{
    /// <summary>
    ///     Strings want to know about various game state changes, such as language change, connections, disconnections and
    ///     etc.
    /// </summary>
    /// <seealso cref="IStaticViewBackHandler" />
    /// <seealso cref="IUserStateHandler" />
    public interface ITextStateHandler
    {
        /// <summary>
        ///     Strings want to be notified when certain languages strings were modified.
        /// </summary>
        /// <param name="modifiedLanguages">Languages that were modified</param>
        void HandleStringsModified(Collection<string> modifiedLanguages);

        /// <summary>
        ///     Strings want to be notified when the user state is connected and every request won't fail due to that.
        /// </summary>
        void OnUserConnected();

        /// <summary>
        ///     Strings want to know when the language is changed so that they could update the static views according to it.
        /// </summary>
        /// <param name="newLanguageCode">New language code or null for no language at all</param>
        /// <param name="downloadDelay">Delay to be used when the strings of new selected language are to be downloaded.</param>
        void OnSelectedLanguageChanged(string newLanguageCode, TimeSpan downloadDelay, bool forceDownload = false);
    }
}
