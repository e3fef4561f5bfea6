namespace Drarorel.SDK.Providers.Ads
{
    using Drarorel.Multiplayer.Users;
    using Drarorel.Providers;

    /// <summary>
    /// Decides whether an ad may be shown now (ad-free time, delay between interstitials, excluded
    /// placements); its limits come from its provider settings.
    /// </summary>
    public abstract class AbstractAdsGuard : ProviderBase<ProviderSettings>
    {
        /// <summary>
        /// True when the ad of the placement must not be shown now.
        /// </summary>
        public abstract bool IsProtected(string placementId);

        /// <summary>
        /// Takes in the user's changed data.
        /// </summary>
        public abstract void UpdateData(User user);

        /// <summary>
        /// Remembers that an interstitial was shown now.
        /// </summary>
        public abstract void SaveLastTimeInterstitialShowed();
    }
}
