/*
 * Facebook social provider. Beyond login, logout and connection setup, it exposes the app ID and
 * whether the plugin is initialised and logged in. It also sends app requests, fetches the friend
 * list, makes raw Graph API calls with string parameters and shares links. Each action reports
 * through a handler typed with SocialProviderErrorTypes.
 */
namespace Drarorel.Multiplayer.Providers.Models {
	using System.Collections.Generic;
	using Drarorel.Collections;
	using Drarorel.Multiplayer.Friends;
	using Drarorel.Multiplayer.Providers.SocialNetworking.Facebook;
	using Drarorel.Providers;
	using Drarorel.Runtime;

	public interface IFacebookSocialProvider : ISocialProvider, IProvider {
		string AppID { get; }
		bool IsPluginInitialized { get; }
		bool IsPluginLoggedIn { get; }

		void AppRequest(string title, string message, string directRequestTo, string payload, RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted);
		void GetFriends(RuntimeCompletionHandler<Collection<UserFriend>, SocialProviderErrorTypes> onCompleted);
		void GraphAPI(string endpoint, Dictionary<string, string> parameters, RuntimeCompletionHandler<FacebookSocialGraphResult, SocialProviderErrorTypes> onCompleted);
		void ShareLink(FacebookSocialShareLinkRequestArgs args, RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted);
	}
}
