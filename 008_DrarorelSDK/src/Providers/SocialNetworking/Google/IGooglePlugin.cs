using Drarorel.SDK.Providers.SocialNetworking;
using Drarorel.Multiplayer.Providers.SocialNetworking.Google;

using Drarorel.Plugins;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Multiplayer.Providers.Models;

namespace Drarorel.SDK.Providers.SocialNetworking.Google
{
    /// <summary>
    /// Defines plugin capabilities; Extends <see cref="ISocialNetworkingPlugin{TSettings,TLoginResult}"/>
    /// </summary>
    public interface IGooglePlugin : ISocialNetworkingPlugin<GoogleSocialProviderSettings, GoogleSocialLoginResult>, IPlugin
    {
        /// <summary>
        /// Refreshes the access token.
        /// </summary>
        /// <param name="nid">The nid.</param>
        /// <param name="onCompleted">The on completed.</param>
        void RefreshAccessToken(NetworkIdentifier nid, RuntimeCompletionHandler<NetworkIdentifier, SocialProviderErrorTypes> onCompleted);
    }
}
