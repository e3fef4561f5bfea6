namespace Drarorel.ClientSDK.Ads
{
    using System;

    /// <summary>
    /// An ad network that <see cref="AdsManager"/> shows ads through; providers with a lower
    /// priority are asked first.
    /// </summary>
    public interface IProvider
    {
        int Priority { get; set; }

        void Init(Action onInitCompleted = null);

        void Show(string placementId, Action finished, Action failed, Action skipped, bool pause, string userId);

        bool IsReady(string placementId);

        bool IsInitialized();

        bool PlacementIdExists(string placementId);
    }
}
