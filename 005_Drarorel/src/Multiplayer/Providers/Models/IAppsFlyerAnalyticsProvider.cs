namespace Drarorel.Multiplayer.Providers.Models {
	using Drarorel.Collections;
	using Drarorel.Providers.Models;

	/// <summary>
	/// Analytics provider that can also report its AppsFlyer user ID.
	/// </summary>
	public interface IAppsFlyerAnalyticsProvider : IAnalyticsProvider {
		string GetAppsFlyerUid();
	}
}
