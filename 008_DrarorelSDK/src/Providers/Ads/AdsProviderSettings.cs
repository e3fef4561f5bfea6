/*
 * Ad provider settings. Most properties are read from and written to the inherited key/value
 * store, and a missing key gives the default passed to the getter. LastInterstitialDateTime and
 * DisableAds are plain properties kept outside that store. MinDelayIntervalMs and AdFreeTime are
 * worked out on each read from the current multiplayer game user, and MinDelayIntervalMs also
 * updates IsPayer as a side effect.
 */
namespace Drarorel.SDK.Providers.Ads
{
    using System;
    using Drarorel.Collections;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Providers;

    public class AdsProviderSettings : ProviderSettings
    {
        /// <summary>
        /// Only the MinDelayIntervalMs getter sets this, and only when the user and the private
        /// profile both exist. Otherwise it keeps its last value.
        /// </summary>
        public bool IsPayer;

        public string AppId
        {
            get
            {
                return this.GetString("appId", null);
            }

            set
            {
                this.Add("appId", value);
            }
        }

        public string ClientSecurityToken
        {
            get
            {
                return this.GetString("clientSecurityToken", null);
            }

            set
            {
                this.Add("clientSecurityToken", value);
            }
        }

        public bool TestMode
        {
            get
            {
                return this.GetBoolean("testMode", false);
            }

            set
            {
                this.Add("testMode", value);
            }
        }

        public bool EnableAds
        {
            get
            {
                return this.GetBoolean("enableAds", true);
            }

            set
            {
                this.Add("enableAds", value);
            }
        }

        public bool EnableAdsGuard
        {
            get
            {
                return this.GetBoolean("enableAdsGuard", true);
            }

            set
            {
                this.Add("enableAdsGuard", value);
            }
        }

        public bool NotifyUserOnReward
        {
            get
            {
                return this.GetBoolean("notifyUserOnReward", false);
            }

            set
            {
                this.Add("notifyUserOnReward", value);
            }
        }

        /// <summary>
        /// Table read from the "zoneIds" entry.
        /// </summary>
        public CustomTable ZoneIds
        {
            get
            {
                return this.GetTable("zoneIds");
            }

            set
            {
                this.Add("zoneIds", value);
            }
        }

        public int RequestCheckTimeout
        {
            get
            {
                return this.GetInt32("requestCheckTimeout", 10);
            }

            set
            {
                this.Add("requestCheckTimeout", value);
            }
        }

        /// <summary>
        /// Defaults to 10 minutes for payers and, below, 3 minutes for non-payers.
        /// </summary>
        public int AdsMinDelayIntervalPayerInMinutes
        {
            get
            {
                return this.GetInt32("adsMinDelayIntervalPayerInMinutes", 10);
            }

            set
            {
                this.Add("adsMinDelayIntervalPayerInMinutes", value);
            }
        }

        public int AdsMinDelayIntervalNonPayerInMinutes
        {
            get
            {
                return this.GetInt32("adsMinDelayIntervalNonPayerInMinutes", 3);
            }

            set
            {
                this.Add("adsMinDelayIntervalNonPayerInMinutes", value);
            }
        }

        /// <summary>
        /// AdsProviderBase.IsProtected uses this list to exempt placement ids from the guard.
        /// </summary>
        public CustomList ExcludeList
        {
            get
            {
                return this.GetList("excludeList");
            }

            set
            {
                this.Add("excludeList", value);
            }
        }

        /// <summary>
        /// AdsProviderBase sets this in OnInit and in SaveLastTimeInterstitialShowed, and
        /// IsProtected reads it.
        /// </summary>
        public DateTime LastInterstitialDateTime { get; set; }

        public bool DisableAds { get; set; }

        /// <summary>
        /// Converts minutes to milliseconds: a payer gives 10*60*1000 = 600000, a non-payer
        /// 3*60*1000 = 180000. A missing user falls back to the payer interval, and a missing
        /// private profile falls back to the non-payer interval.
        /// </summary>
        public int MinDelayIntervalMs
        {
            get
            {
                User user = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
                if (user == null)
                {
                    Logger.WriteWarning("AdsProviderSerttings.MinDelayIntervalMs", "Game user is null");
                    return this.AdsMinDelayIntervalPayerInMinutes * 60 * 1000;
                }

                if (user.ProfilePrivate == null)
                {
                    Logger.WriteWarning("AdsProviderSerttings.MinDelayIntervalMs", "Game user private profile is null");
                    return this.AdsMinDelayIntervalNonPayerInMinutes * 60 * 1000;
                }

                // Any recorded paid time later than DateTime.MinValue marks the user as a payer.
                this.IsPayer = user.ProfilePrivate.PaidTime > DateTime.MinValue;

                return (this.IsPayer ? this.AdsMinDelayIntervalPayerInMinutes : this.AdsMinDelayIntervalNonPayerInMinutes) * 60 * 1000;
            }
        }

        /// <summary>
        /// When user pays for ad free, this time will be set to user profile.
        /// </summary>
        public DateTime AdFreeTime
        {
            // A missing user or private profile gives DateTime.MinValue. IsProtected then sees no
            // ad-free period, because the current time is never earlier than that.
            get
            {
                User user = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
                if (user == null)
                {
                    Logger.WriteWarning("AdsProviderSerttings.AdFreeTime", "Game user is null");
                    return DateTime.MinValue;
                }

                if (user.ProfilePrivate == null)
                {
                    Logger.WriteWarning("AdsProviderSerttings.AdFreeTime", "Game user private profile is null");
                    return DateTime.MinValue;
                }

                return user.ProfilePrivate.AdFreeTime;
            }
        }
    }
}
