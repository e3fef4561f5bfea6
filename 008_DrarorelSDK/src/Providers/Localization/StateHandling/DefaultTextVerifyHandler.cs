/*
 * Accepts every language code: IsValid returns true, so
 * DefaultTextStateHandler.HandleStringsModified skips no language when this verifier is used.
 */
using Drarorel.SDK.Runtime.StateHandling;

namespace Drarorel.SDK.Providers.Localization.StateHandling
{
    class DefaultTextVerifyHandler : ITextVerifyHandler
    {
        public DefaultTextVerifyHandler()
        {
        }

        public bool IsValid(string languageCode)
        {
            return true;
        }
    }
}
