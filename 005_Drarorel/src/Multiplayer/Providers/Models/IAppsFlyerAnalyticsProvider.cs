namespace Drarorel.Multiplayer.Providers.Models {
	using Drarorel.Collections;
	using Drarorel.Providers.Models;

	/// <summary>
	/// Analytics provider that can also report its AppsFlyer user ID; it is a registered provider,
	/// so callers can check its Status.
	/// </summary>
	public interface IAppsFlyerAnalyticsProvider : IAnalyticsProvider, Drarorel.Providers.IProvider {
		string GetAppsFlyerUid();
	}
}
