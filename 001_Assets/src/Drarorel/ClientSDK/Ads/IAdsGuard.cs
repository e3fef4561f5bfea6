namespace Drarorel.ClientSDK.Ads
{
    using System;

    /// <summary>
    /// Blocks ads for <see cref="AdsManager"/>; the manager keeps the time of the last
    /// interstitial in it.
    /// </summary>
    public interface IAdsGuard
    {
        DateTime LastInterstitialDateTime { get; set; }

        /// <summary>
        /// True when the provider's ad must not be shown now.
        /// </summary>
        bool IsProtected(IProvider provider);
    }
}
