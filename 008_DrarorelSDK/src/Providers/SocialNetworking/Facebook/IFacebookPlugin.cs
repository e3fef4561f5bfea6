using Drarorel.SDK.Providers.SocialNetworking;
using Drarorel.Multiplayer.Providers.SocialNetworking.Facebook;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Plugins;
using Drarorel.Runtime;

using Drarorel.Multiplayer.Users;

using System.Collections.Generic;

namespace Drarorel.SDK.Providers.SocialNetworking.Facebook
{
    /// <summary>
    /// Defines plugin capabilities; Extends <see cref="ISocialNetworkingPlugin{TSettings,TLoginResult}"/>
    /// </summary>
    public interface IFacebookPlugin : ISocialNetworkingPlugin<FacebookSocialProviderSettings, FacebookSocialLoginResult>, IPlugin
    {
        /// <summary>
        /// Determines whether [is initialized].
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Determines whether [is logged in].
        /// </summary>
        bool IsLoggedIn { get; }

        /// <summary>
        /// Refreshes the access token.
        /// </summary>
        /// <param name="nid">The nid.</param>
        /// <param name="onCompleted">The on completed.</param>
        void RefreshAccessToken(NetworkIdentifier nid, RuntimeCompletionHandler<NetworkIdentifier, SocialProviderErrorTypes> onCompleted);

        /// <summary>
        /// Performs the graph.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="onCompleted">The on completed.</param>
        void PerformGraph(string query, Dictionary<string, string> parameters, RuntimeCompletionHandler<FacebookSocialGraphResult, SocialProviderErrorTypes> onCompleted);

        /// <summary>
        /// Performs the share link.
        /// </summary>
        /// <param name="args">The args.</param>
        /// <param name="onCompleted">The on completed.</param>
        void PerformShareLink(FacebookSocialShareLinkRequestArgs args, RuntimeCompletionHandler<FacebookSocialAppRequestResult, SocialProviderErrorTypes> onCompleted);

        /// <summary>
        /// Performs the application request.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="message">The message.</param>
        /// <param name="directRequestTo">The direct request to.</param>
        /// <param name="payload">The payload.</param>
        /// <param name="onCompleted">The on completed.</param>
        void PerformAppRequest(string title, string message, string directRequestTo, string payload, RuntimeCompletionHandler<FacebookSocialAppRequestResult, SocialProviderErrorTypes> onCompleted);

        /// <summary>
        /// Performs the activate application.
        /// </summary>
        /// <param name="onCompleted">The on completed.</param>
        void PerformActivateApp(RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted);
    }
}
