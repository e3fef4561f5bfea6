/*
 * Defines what a social login plugin must provide on top of IPlugin: initialization, a provider
 * init that takes a debug flag, login and logout. Each call reports back through a
 * RuntimeCompletionHandler typed with SocialProviderErrorTypes. Initialize, provider init and
 * login yield TLoginArgs, while logout yields VoidResult.
 */
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Plugins;
using Drarorel.Providers;
using Drarorel.Runtime;

namespace Drarorel.SDK.Providers.SocialNetworking
{
	public interface ISocialNetworkingPlugin<TProviderSettings, TLoginArgs> : IPlugin where TProviderSettings : ProviderSettings
	{
		void Initialize(TProviderSettings settings, RuntimeCompletionHandler<TLoginArgs, SocialProviderErrorTypes> onCompleted);
		void OnProviderInit(TProviderSettings settings, bool isDebugEnabled, RuntimeCompletionHandler<TLoginArgs, SocialProviderErrorTypes> onCompleted);
		void PerformLogin(TProviderSettings settings, RuntimeCompletionHandler<TLoginArgs, SocialProviderErrorTypes> onCompleted);
		void PerformLogout(TProviderSettings settings, RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> onCompleted);
	}
}
