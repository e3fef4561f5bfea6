/*
 * Collects a metadata dictionary that concrete support providers can attach to contact requests,
 * and keeps their connection settings current. OnInit seeds version, user and server entries.
 * OnUserConnected later overwrites or adds user, device, country, Nid and server values. Because
 * entries are keyed by name, later writes replace earlier ones.
 */
namespace Drarorel.SDK.Providers.Support
{
    using Drarorel.Context;
    using Drarorel.ClientSDK.Core;
    using Drarorel.Context.Game;
    using Drarorel.Data;
    using Drarorel.Data.Persisted;
    using Drarorel.Multiplayer.Providers.Models;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Runtime;
    using Drarorel.Utilities;
    using System;
    using System.Collections.Generic;

    public abstract class SupportProviderBase : ProviderBase<SupportProviderSettings>, ISupportProvider
    {
        /// <summary>
        /// Subclasses can replace this whole dictionary through UpdateMetadata.
        /// </summary>
        protected Dictionary<string, object> metadata;

        protected SupportProviderBase()
        {
            this.metadata = new Dictionary<string, object>();
        }

        public void AddMetadata(string name, object data)
        {
            this.metadata[name] = data;
        }

        /// <summary>
        /// Swaps in the given dictionary rather than merging, so entries added earlier are dropped
        /// unless dict contains them.
        /// </summary>
        protected virtual void UpdateMetadata(Dictionary<string, object> dict)
        {
            this.metadata = dict;
        }

        protected override void OnInit()
        {
            this.AddMetadata("SDKVersion", "2.1.0");
            this.AddMetadata("GameVersion", Singleton<ClientVersionInfo>.Instance.Version);
            if (ContextContainer.GameContext != null)
            {
                this.AddMetadata("UserId", ContextContainer.GameContext.UserIndex);
            }
            if ((ContextContainer.CommunicatorSettings != null) && (ContextContainer.CommunicatorSettings.CurrentServer != null))
            {
                this.AddMetadata("Server", ContextContainer.CommunicatorSettings.CurrentServer.Uri);
            }
        }

        public override void OnUserConnected(UserModel user, ConnectionSetup connectionSetup, GameContextSetup gameContextSetup)
        {
            base.OnUserConnected(user, connectionSetup, gameContextSetup);
            // Without a user, the placeholders -1 and "xx" replace any UserId and Language set
            // earlier.
            if (user != null)
            {
                this.AddMetadata("UserId", user.Index);
                this.AddMetadata("Language", user.Language);
            }
            else
            {
                this.AddMetadata("UserId", -1);
                this.AddMetadata("Language", "xx");
            }
            // When gameContextSetup is null, DeviceInfo and Country keep whatever values they had
            // before.
            if (gameContextSetup != null)
            {
                this.AddMetadata("DeviceInfo", (gameContextSetup.DeviceInfo == null) ? "unknown" : gameContextSetup.DeviceInfo.ToString());
                this.AddMetadata("Country", gameContextSetup.UserCountry.IsNullOrEmpty() ? "xxx" : gameContextSetup.UserCountry);
            }
            this.AddMetadata("Nid", PreferencesBase.Nid);
            this.AddMetadata("PowerGuestNid", PreferencesBase.NidPowerguest);
            if ((ContextContainer.CommunicatorSettings != null) && (ContextContainer.CommunicatorSettings.CurrentServer != null))
            {
                this.AddMetadata("Server", ContextContainer.CommunicatorSettings.CurrentServer.Uri);
            }
        }

        /// <summary>
        /// Only these five fields are copied into the current settings object, after the base
        /// update runs.
        /// </summary>
        protected override void OnUpdateSettings(SupportProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);
            this.settings.ApiKey = newSettings.ApiKey;
            this.settings.AppId = newSettings.AppId;
            this.settings.Email = newSettings.Email;
            this.settings.Url = newSettings.Url;
            this.settings.DomainName = newSettings.DomainName;
        }

        public abstract void ShowContactForm(Dictionary<string, object> customMetadata = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null);
        public abstract void ShowFaq(string articleId = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null);
    }
}
