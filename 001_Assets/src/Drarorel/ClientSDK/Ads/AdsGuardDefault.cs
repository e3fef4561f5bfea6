/*
 * Decides whether an ad at a given placement must be held back. It checks, in order, an ads-off
 * switch, a per-placement exclusion list, the player's ad-free period and a minimum gap since the
 * last interstitial. The gap depends on whether the current user's private profile shows a
 * payment, and both gap lengths come from settings read in OnInit. The time of the last
 * interstitial is persisted in local settings so the gap survives restarts: the constructor reads
 * it back and SaveLastTimeInterstitialShowed writes it.
 */
namespace Drarorel.ClientSDK.Ads
{
    using System;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Multiplayer.Users;
    using Drarorel.SDK.Providers.Ads;
    using Drarorel.Collections;
    using Drarorel.Net;
    using Drarorel.Diagnostics;

    [Obsolete("use XYZProvider with adsGuard setttings")]
    public abstract class AdsGuardDefault : AbstractAdsGuard
    {
        private int adMinDelayPayerMins;
        private int adMinDelayNonPayerMins;
        private bool isPayer;
        private CustomList excludeList;

        public AdsGuardDefault()
        {
            DateTime savedTime;
            // A missing or unparseable entry leaves the time at DateTime.MinValue. That makes the
            // elapsed gap huge, so the delay check in IsProtected does not block the first ad.
            if (!DateTime.TryParse(ContextContainer.LocalSettings.GetString("SDK", "Ads_LastTime", string.Empty), out savedTime))
                LastInterstitialDateTime = DateTime.MinValue;
            else
                LastInterstitialDateTime = savedTime;
        }

        public int MinDelayIntervalMs
        {
            get
            {
                var user = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
                if (user == null)
                {
                    Logger.WriteWarning(TAG, "Game user is null");
                    return adMinDelayNonPayerMins * 60 * 1000;
                }
                if (user.ProfilePrivate == null)
                {
                    Logger.WriteWarning(TAG, "Game user private profile is null");
                    return adMinDelayNonPayerMins * 60 * 1000;
                }

                // Any recorded payment time counts as payer. isPayer is updated only when this
                // getter runs.
                isPayer = user.ProfilePrivate.PaidTime > DateTime.MinValue;

                // Converts minutes to milliseconds; for example, a non-payer gap of 3 gives 3 * 60
                // * 1000 = 180000.
                return (isPayer ? adMinDelayPayerMins : adMinDelayNonPayerMins) * 60 * 1000;
            }
        }

        public DateTime AdFreeTime
        {
            get
            {
                var user = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
                if (user == null)
                {
                    Logger.WriteWarning(TAG, "Game user is null");
                    // MinValue means no ad-free period, because UtcNow is never earlier than it.
                    return DateTime.MinValue;
                }
                if (user.ProfilePrivate == null)
                {
                    Logger.WriteWarning(TAG, "Game user private profile is null");
                    return DateTime.MinValue;
                }
                return user.ProfilePrivate.AdFreeTime;
            }
        }

        public bool DisableAds { get; set; }

        public DateTime LastInterstitialDateTime { get; private set; }

        protected override void OnInit()
        {
            if (this.settings != null)
            {
                Logger.WriteDebug(TAG, "AdsGuard init with settings" + settings.ToString());

                this.adMinDelayPayerMins = settings.GetInt32("adsMinDelayIntervalPayerInMinutes", 10);
                // The second argument is the value used when the key is absent. If settings is
                // null, both gaps stay 0, and the delay check in IsProtected cannot block unless
                // the clock reads earlier than the saved time.
                this.adMinDelayNonPayerMins = settings.GetInt32("adsMinDelayIntervalNonPayerInMinutes", 3);

                if (settings.ContainsKey("excludeList"))
                {
                    this.excludeList = settings.GetList("excludeList");
                }
            }

            InitFinished(true);
        }

        public override bool IsProtected(string placementId)
        {
            if (DisableAds)
            {
                return true;
            }

            // An excluded placement is never blocked by ad-free time or the delay, but DisableAds
            // above still takes precedence.
            if (CustomList.IsNotNullOrEmpty(this.excludeList) && excludeList.Contains(placementId))
            {
                return false;
            }

            if ((DateTime.UtcNow) < AdFreeTime)
            {
                Logger.WriteDebug(TAG, string.Format("Ad is blocked because ad free time, please try after {0}", AdFreeTime));
                return true;
            }

            var tickDifference = DateTime.UtcNow.Ticks - LastInterstitialDateTime.Ticks;
            var diff = new TimeSpan(tickDifference);

            if (diff.TotalMilliseconds < MinDelayIntervalMs)
            {
                // Example: with the last interstitial 120 s ago and a 180000 ms gap, diff is
                // 120000, so the ad is blocked and the message shows 60 seconds.
                Logger.WriteDebug(TAG, string.Format("Ad is blocked because delay interval, please try again after {0:N0} seconds.", (MinDelayIntervalMs - diff.TotalMilliseconds) / 1000));
                return true;
            }

            return false;
        }


        public override void UpdateData(User user)
        {
        }

        public override string ToString()
        {
            // Arguments are read left to right, so IsPayer shows the value from before this call's
            // own MinDelayIntervalMs read.
            return string.Format("AdsGuardDefault: IsPayer: {0}, AdFreeTime: {1}, MinDelayIntervalMs: {2}, LastInterstitialDateTime: {3}",
                this.isPayer, this.AdFreeTime, this.MinDelayIntervalMs, this.LastInterstitialDateTime);
        }

        public override void SaveLastTimeInterstitialShowed()
        {
            this.LastInterstitialDateTime = DateTime.UtcNow;
            ContextContainer.LocalSettings.Add("SDK", "Ads_LastTime", this.LastInterstitialDateTime.ToString("yyyy-MM-ddTHH:mm:sszzz"));
        }
    }
}
