/*
 * Connects the game's support feature to the Helpshift plugin. OnInit reads the API key, domain
 * and app id from the settings. It then gets the single HelpshiftReceiver component from the
 * coroutine manager and starts a HelpShiftPluginWrap, passing it the receiver's name and the
 * current user index. Success or a warning text is always passed to InitFinished. Later calls for
 * user connection, FAQ, contact form and metadata reach the plugin only after initialization, and
 * the show methods report back through onCompleted with either an empty string or an error.
 */
namespace Drarorel.ClientSDK.Support.Helpshift
{
    using System;
    using System.Collections.Generic;

    using Assets.ClientSDK.Support.Helpshift;

    using Drarorel.ClientSDK.Core;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Data;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Providers.Models;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Net;
    using Drarorel.Providers;
    using Drarorel.Runtime;
    using Drarorel.SDK;
    using Drarorel.SDK.Providers.Support;
    using Drarorel.Utilities;

    [ProviderRegistration(typeof(SupportProviderBase), typeof(ISupportProvider))]
    [Provider("Support", "HelpShiftProvider", null, default(ProviderForceInitializationType))]
    public sealed class HelpShiftProvider : SupportProviderBase
    {
        /// <summary>
        /// Assigned only inside OnInit; if OnInit throws before the wrapper is created, this field
        /// stays null.
        /// </summary>
        private HelpShiftPluginWrap plugin;

        protected override bool MainThreadRequired => true;

        /// <summary>
        /// Fetched in OnInit and cleared in OnDeInit; its name is the value handed to the plugin
        /// under the unityGameObject key.
        /// </summary>
        public HelpshiftReceiver Receiver { get; private set; }

        protected override void OnInit()
        {
            // Start as success with no message; only the catch block changes them, and the finally
            // block passes them to InitFinished whether or not an exception occurred.
            var status = true;
            string fail = null;
            try
            {
                base.OnInit();

                var apikey = this.settings.ApiKey;
                var domainName = this.settings.DomainName;
                var appId = this.settings.AppId;

                // The component is fetched before the config is built because the config needs its
                // name.
                this.Receiver = CoroutineManager.Instance.GetSingleComponent<HelpshiftReceiver>();

                var config = new Dictionary<string, object>();
                // In-app notifications are switched off by passing the string "no", not a bool.
                config.Add("enableInAppNotification", "no");
                config.Add("unityGameObject", this.Receiver.name);

                this.plugin = new HelpShiftPluginWrap();
                // With no game context the plugin gets user 0, otherwise the context's UserIndex.
                this.plugin.OnInit(apiKey: apikey, domainName: domainName, appId: appId, user: ContextContainer.GameContext == null ? 0 : ContextContainer.GameContext.UserIndex, configMap: config);
            }
            catch (Exception e)
            {
                status = false;
                // The warning joins the exception header and its message on two lines, and the
                // same text becomes the failure reason given to InitFinished.
                fail = e.ToHeader() + Environment.NewLine + e.ToMessage();
                Logger.WriteWarning(this.GetTag(nameof(OnInit)), fail);
            }
            finally
            {
                this.InitFinished(status, fail);
            }
        }

        /// <summary>
        /// De-initialization only drops the receiver reference; the plugin field keeps its value.
        /// </summary>
        protected override void OnDeInit() => this.Receiver = null;

        protected override void OnUpdateSettings(SupportProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);

            // A changed AppId or ApiKey is only logged as a warning; nothing here restarts the
            // plugin, so new values take effect only through a new OnInit.
            if (this.settings.AppId != newSettings.AppId || this.settings.ApiKey != newSettings.ApiKey)
            {
                Logger.WriteWarning(this.GetTag(nameof(this.OnUpdateSettings)), "Support reinit is needed.");
            }
        }

        public override void OnUserConnected(UserModel user, ConnectionSetup connectionSetup, GameContextSetup gameContextSetup)
        {
            try
            {
                // The base handling runs first; any exception from it or from the plugin is logged
                // as an error and not rethrown.
                base.OnUserConnected(user, connectionSetup, gameContextSetup);

                if (this.IsInitialized
                    && !this.IsInitializationFailed
                    && (user != null)
                    && this.IsInitialized)
                {
                    // Identifies the user to the plugin by UserID, whereas ShowContactForm sets
                    // the identifier from the game context's UserIndex.
                    this.plugin.SetUserIdentifier(user.UserID);
                }
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
            }
        }

        public override void ShowFaq(string articleId = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null)
        {
            // A null articleId is logged as an empty string.
            Logger.WriteDebug(this.GetTag(nameof(this.ShowFaq)), articleId ?? string.Empty);

            try
            {
                // A non-null result from CheckInitialization is handed straight to the caller, and
                // nothing is shown.
                var completion = this.CheckInitialization<string, SupportProviderErrorTypes>();
                if (completion != null)
                {
                    onCompleted.Dispatch(completion);
                    return;
                }

                // Null shows the full FAQ list with an empty option map; any other value,
                // including an empty string, opens that single article.
                if (articleId == null)
                {
                    this.plugin.ShowFAQs(new Dictionary<string, object>());
                }
                else
                {
                    this.plugin.ShowSingleFAQ(articleId);
                }

                // Success is reported with an empty string as the result, right after the plugin
                // call returns.
                onCompleted.Dispatch(new RuntimeCompletion<string, SupportProviderErrorTypes>(string.Empty));
            }
            catch (Exception e)
            {
                // Any exception becomes an InternalError completion that carries the exception and
                // its message.
                onCompleted.Dispatch(new RuntimeCompletion<string, SupportProviderErrorTypes>(SupportProviderErrorTypes.InternalError, e, e.ToMessage()));
            }
        }

        public override void ShowContactForm(Dictionary<string, object> customMetadata = null, RuntimeCompletionHandler<string, SupportProviderErrorTypes> onCompleted = null)
        {
            Logger.WriteDebug(this.GetTag(nameof(this.ShowContactForm)), "started");

            // Unlike in ShowFaq, this check sits outside the try block, so an exception thrown by
            // the check itself is not turned into a completion.
            var completion = this.CheckInitialization<string, SupportProviderErrorTypes>();
            if (completion != null)
            {
                onCompleted.Dispatch(completion);
                return;
            }

            try
            {
                // The user identifier is set again before every conversation, to 0 when there is
                // no game context.
                this.plugin.SetUserIdentifier((ContextContainer.GameContext == null) ? 0 : ContextContainer.GameContext.UserIndex);
                // Metadata gathered in the base class is sent together with the caller's
                // customMetadata, which may be null.
                this.plugin.ShowConversation((Dictionary<string, object>)this.metadata, customMetadata);
                onCompleted.Dispatch(new RuntimeCompletion<string, SupportProviderErrorTypes>(string.Empty));
            }
            catch (Exception e)
            {
                onCompleted.Dispatch(new RuntimeCompletion<string, SupportProviderErrorTypes>(SupportProviderErrorTypes.InternalError, e, e.ToMessage()));
            }
        }

        protected override void UpdateMetadata(Dictionary<string, object> dict)
        {
            try
            {
                // The base update runs first. The plugin gets the same dictionary only when
                // initialization did not fail, and errors are logged rather than rethrown.
                base.UpdateMetadata(dict);

                if (this.IsInitialized && !this.IsInitializationFailed)
                {
                    this.plugin.UpdateMetadata(dict);
                }
            }
            catch (Exception e)
            {
                Logger.WriteError(e);
            }
        }
    }
}
