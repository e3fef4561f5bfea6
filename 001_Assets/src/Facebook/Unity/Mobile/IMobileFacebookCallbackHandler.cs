/*
 * Internal mobile callback handler that adds three completion callbacks, each taking a string
 * message, to IFacebookCallbackHandler.
 */
namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);

        void OnFetchDeferredAppLinkComplete(string message);

        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
