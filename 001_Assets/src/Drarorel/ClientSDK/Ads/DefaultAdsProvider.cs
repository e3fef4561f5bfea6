/*
 * Simulates an ads provider without any ad network. Readiness is always reported as true, and ad
 * requests and showings end in outcomes chosen by random draws. Show still runs the real gates
 * first (the initialization check, the EnableAds setting and IsProtected) before rolling for a
 * result, and it records the show time only for the simulated completed outcome. Every path of
 * RequestAd and Show reports through the supplied handler.
 */
namespace Drarorel.ClientSDK.Ads
{
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Providers.Models;
    using Drarorel.Providers;
    using Drarorel.Runtime;
    using Drarorel.SDK.Providers;
    using Drarorel.SDK.Providers.Ads;
    using Drarorel.Utilities;
    using UnityEngine;

    [Provider("Ads", "Default")]
    [ProviderRegistration(new[] { typeof(AdsProviderBase) }, new[] { typeof(IAdsProvider) })]
    [ProviderDefault(typeof(AdsProviderBase))]
    public class DefaultAdsProvider : AdsProviderBase
    {
        public override RuntimeCompletion<bool, AdsProviderErrorTypes> IsReady(string placementId)
        {
            return new RuntimeCompletion<bool, AdsProviderErrorTypes>(true);
        }

        public override void RequestAd(string placementId, RuntimeCompletionHandler<VoidResult, AdsProviderErrorTypes> onCompleted)
        {
            // C# remainder keeps the sign of the dividend, so a negative draw gives -1 and, like
            // 1, takes the error branch.
            var dice2 = RandomUtil.NextInt64() % 2;
            if (dice2 == 0)
            {
                onCompleted.Dispatch(new RuntimeCompletion<VoidResult, AdsProviderErrorTypes>(VoidResult.Instance));
            }
            else
            {
                onCompleted.Dispatch(new RuntimeCompletion<VoidResult, AdsProviderErrorTypes>(0, "Simulated ERROR"));
            }
        }

        public override void Show(string placementId, RuntimeCompletionHandler<AdsResult, AdsProviderErrorTypes> onCompleted)
        {
            try
            {
                // Drawn before the checks below. The result lies in -3..3, and only 0, 1 and 2
                // have their own branches, so 3 and every negative value end in the simulated
                // error; for example, -5 % 4 = -1.
                var dice1 = RandomUtil.NextInt32(int.MinValue, int.MaxValue) % 4;

                var completion = CheckInitialization<AdsResult, AdsProviderErrorTypes>();
                if (completion != null)
                {
                    onCompleted.Dispatch(completion);
                    return;
                }

                if (!this.settings.EnableAds)
                {
                    // Calls the handler directly here, while the other branches go through
                    // Dispatch.
                    onCompleted(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(0, "Ad is disabled. Please check game settings."));
                }
                else
                {
                    var blockingCheck = this.IsProtected(placementId);
                    if (blockingCheck.Result)
                    {
                        onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsResult.Skipped));
                        return;
                    }
                    else if (dice1 == 0)
                    {
                        Application.OpenURL("http://unity3d.com/");
                        // Only this outcome records the interstitial time.
                        this.SaveLastTimeInterstitialShowed();
                        onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsResult.Completed));
                    }
                    else if (dice1 == 1)
                    {
                        onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsResult.Failed));
                    }
                    else if (dice1 == 2)
                    {
                        onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(AdsResult.Skipped));
                    }
                    else
                    {
                        onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(0, "Simulated ad failed"));
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, from the checks or the draw, becomes an error completion carrying
                // its message, so the handler is still called.
                onCompleted.Dispatch(new RuntimeCompletion<AdsResult, AdsProviderErrorTypes>(0, ex.Message));
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            this.InitFinished(true);
        }
    }
}
