/*
 * Base class for ad providers: subclasses implement readiness checks, requests and showing. On
 * init it restores the last interstitial time from local settings under section "SDK", key
 * "Ads_LastTime". IsProtected gives subclasses a guard that blocks ads during an ad-free period or
 * within the minimum delay since the last interstitial. SaveLastTimeInterstitialShowed updates
 * that time in the settings and saves it, and the next OnInit reads it back.
 */
using System;
using Drarorel.Collections;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Providers;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Utilities;

namespace Drarorel.SDK.Providers.Ads
{
    public abstract class AdsProviderBase : ProviderBase<AdsProviderSettings>, IAdsProvider
    {
        #region IAdsProvider Members

        public abstract RuntimeCompletion<bool, AdsProviderErrorTypes> IsReady(string placementId);

        public abstract void RequestAd(string placementId, RuntimeCompletionHandler<VoidResult, AdsProviderErrorTypes> onCompleted);

        public abstract void Show(string placementId, RuntimeCompletionHandler<AdsResult, AdsProviderErrorTypes> onCompleted);

        #endregion

        protected override void OnInit()
        {
            Logger.WriteDebug(this.GetTag("OnInit"), "AdsGuard init with settings" + this.settings);

            DateTime result;

            // A missing, empty or unparsable value becomes DateTime.MinValue, so the delay check
            // in IsProtected never blocks the first ad.
            if (!DateTime.TryParse(ContextContainer.LocalSettings.GetString("SDK", "Ads_LastTime", string.Empty), out result))
            {
                settings.LastInterstitialDateTime = DateTime.MinValue;
            }
            else
            {
                settings.LastInterstitialDateTime = result;
            }
        }

        public override string AnalyticsInitLogEvent()
        {
            return "ads-inited";
        }

        /// <summary>
        /// The arguments are evaluated left to right, so IsPayer is printed before the
        /// MinDelayIntervalMs getter updates it. The last value is whole seconds, for example
        /// 180000 ms prints as 180.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                "EnableAds: {0} \n AdsGuard enabled: {1} IsPayer: {2}, \nAd free time blocked until : {3:U}UTC"
                + ",\nMinDelayIntervalMs: {4}, \nLastInterstitialDateTime: {5:U} UTC\nDelay skip interval {6} seconds.",
                this.settings.EnableAds, this.settings.EnableAdsGuard, this.settings.IsPayer, this.settings.AdFreeTime, this.settings.MinDelayIntervalMs,
                this.settings.LastInterstitialDateTime, this.settings.MinDelayIntervalMs / 1000);
        }

        /// <summary>
        /// A true result means the ad is blocked. The checks run in this order: guard disabled,
        /// then excluded placement, then ad-free period, then minimum delay. An excluded placement
        /// therefore skips the ad-free block as well.
        /// </summary>
        protected RuntimeCompletion<bool, AdsProviderErrorTypes> IsProtected(string placementId)
        {
            if (!this.settings.EnableAdsGuard)
            {
                return new RuntimeCompletion<bool, AdsProviderErrorTypes>(false);
            }

            if (CustomList.IsNotNullOrEmpty(this.settings.ExcludeList) && this.settings.ExcludeList.Contains(placementId))
            {
                return new RuntimeCompletion<bool, AdsProviderErrorTypes>(false);
            }

            /// When user was payer for ad free, there should not be any ad request handled.
            if (DateTime.UtcNow < this.settings.AdFreeTime)
            {
                string message = string.Format("Ad is blocked because ad free time, please try after {0}", this.settings.AdFreeTime);
                Logger.WriteDebug(this.GetTag("IsProtected"), message);
                return new RuntimeCompletion<bool, AdsProviderErrorTypes>(true);
            }

            // When LastInterstitialDateTime is MinValue, the difference is very large and the
            // delay never blocks.
            var differenceTicks = DateTime.UtcNow.Ticks - this.settings.LastInterstitialDateTime.Ticks;
            var differences = new TimeSpan(differenceTicks);
            var delayMiliseconds = this.settings.MinDelayIntervalMs;
            // Example: a non-payer has 3 min, which is 180000 ms. If the last interstitial was
            // shown 60 s ago, 60000 < 180000, so the ad is blocked and the message shows 120
            // seconds left.
            if (differences.TotalMilliseconds < delayMiliseconds)
            {
                string message = string.Format(
                    "Ad is blocked because delay interval, please try again after {0:N0} seconds.", 
                    (delayMiliseconds - differences.TotalMilliseconds) / 1000);
                Logger.WriteDebug(this.GetTag("IsProtected"), message);
                return new RuntimeCompletion<bool, AdsProviderErrorTypes>(true);
            }

            return new RuntimeCompletion<bool, AdsProviderErrorTypes>(false);
        }

        /// <summary>
        /// Call this after an interstitial is shown. It stores the time with seconds precision and
        /// a zone offset, and OnInit parses that value back.
        /// </summary>
        protected void SaveLastTimeInterstitialShowed()
        {
            this.settings.LastInterstitialDateTime = DateTime.UtcNow;
            ContextContainer.LocalSettings.Add("SDK", "Ads_LastTime", this.settings.LastInterstitialDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"));
        }
    }
}
