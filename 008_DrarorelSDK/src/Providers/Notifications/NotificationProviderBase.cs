/*
 * Base class for push notification providers. It reacts to static NotificationReceiver events for
 * registration success, registration failure and opened notifications. Initialization finishes
 * asynchronously: OnInit only prepares state, and a later registration event reports success or
 * failure. The registration token is passed to the current user when registration succeeds and
 * again when a user connects. On resume an initialized provider clears its notifications and
 * checks for new ones through abstract hooks.
 */
namespace Drarorel.SDK.Providers.Notifications
{
    using System;
    using Drarorel.ClientSDK.Core;
    using Drarorel.Collections;
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Users;
    using Drarorel.Providers;
    using Drarorel.Providers.Models;
    using Drarorel.Utilities;

    public abstract class NotificationProviderBase : ProviderBase<NotificationProviderSettings>, INotificationProvider
    {
        // properties
        protected NotificationReceiver Receiver { get; private set; }

        public string LastOpenedMessage { get; set; }

        public string RegistrationToken { get; set; }

        // ctor
        protected NotificationProviderBase()
        {
            this.RegistrationToken = string.Empty;

            NotificationReceiver.OnRegistered += this.HandleOnRegister;
            NotificationReceiver.OnRegisteredFailed += this.HandleOnRegisterFailed;
            NotificationReceiver.OnNotificationOpened += this.HandleOnNotificationOpened;
        }

        // event handlers
        private void HandleOnRegister(string registrationId)
        {
            Logger.WriteDebug(
                this.GetTag("HandleOnRegister"),
                "push notification token=" + registrationId);
            this.RegistrationToken = registrationId;

            this.InitFinished(true);

            string notificationOpenedPayload = this.GetNotificationOpenedPayload();
            if (StringUtil.IsNotNullOrEmpty(notificationOpenedPayload))
            {
                this.Receiver.DispatchOnNotificationOpened(notificationOpenedPayload);
            }

            if (StringUtil.IsNotNullOrEmpty(registrationId))
            {
                IGameContextMultiplayer gameContext = ContextContainer.GetGameContext<IGameContextMultiplayer>();
                if (gameContext != null)
                {
                    UserModel user = gameContext.GetUser<UserModel>();
                    if (user != null)
                    {
                        user.SetNotificationToken(this.RegistrationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Marks initialization as failed and passes the error message along.
        /// </summary>
        private void HandleOnRegisterFailed(string errorMessage)
        {
            Logger.WriteWarning(
                this.GetTag("HandleOnRegisterFailed"),
                "errorMessage=" + errorMessage);

            this.InitFinished(false, errorMessage);
        }

        /// <summary>
        /// Empty messages are ignored, so LastOpenedMessage keeps the last non-empty one.
        /// </summary>
        private void HandleOnNotificationOpened(string message)
        {
            Logger.WriteDebug(
                this.GetTag("HandleOnNotificationOpened"),
                "message=" + message);

            if (StringUtil.IsNotNullOrEmpty(message))
            {
                this.LastOpenedMessage = message;
            }
        }

        /// <summary>
        /// Nothing happens before initialization finishes. Notifications are cleared first and then
        /// checked, and the result of the check is discarded.
        /// </summary>
        public override void OnApplicationResumed(ApplicationResumeArgs args)
        {
            base.OnApplicationResumed(args);

            if (this.IsInitialized)
            {
                this.ClearAllNotifications();

                this.CheckForNotifications();
            }
        }

        /// <summary>
        /// InitFinished is not called here. Initialization stays pending until HandleOnRegister or
        /// HandleOnRegisterFailed runs.
        /// </summary>
        protected override void OnInit()
        {
            Logger.WriteDebug(
                this.GetTag("OnInit"),
                "Push notification init ");

            this.RegistrationToken = string.Empty;

            this.Receiver = SingletonMono<CoroutineManager>.Instance.GetSingleComponent<NotificationReceiver>();
        }

        protected override void OnDeInit()
        {
        }

        public override string AnalyticsInitLogEvent()
        {
            return "notifications-inited";
        }

        /// <summary>
        /// If registration has not finished yet, the user receives an empty token; HandleOnRegister
        /// updates it later.
        /// </summary>
        public override void OnUserConnected(UserModel user, Drarorel.Data.ConnectionSetup connectionSetup, GameContextSetup gameContextSetup)
        {
            base.OnUserConnected(user, connectionSetup, gameContextSetup);

            if (user != null)
            {
                user.SetNotificationToken(this.RegistrationToken);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            NotificationReceiver.OnRegistered -= this.HandleOnRegister;
            NotificationReceiver.OnRegisteredFailed -= this.HandleOnRegisterFailed;
            NotificationReceiver.OnNotificationOpened -= this.HandleOnNotificationOpened;

            this.Receiver = null;
        }

        /// <summary>
        /// A change of sender ids is only logged as needing a reinit; no reinit happens here. An
        /// exception during the comparison is logged, and the two values are still copied into the
        /// current settings.
        /// </summary>
        protected override void OnUpdateSettings(NotificationProviderSettings newSettings)
        {
            base.OnUpdateSettings(newSettings);

            try
            {
                if (CollectionUtil.IsNotNullOrEmpty(this.settings.SenderIds) && !this.settings.SenderIds.Equals(newSettings.SenderIds))
                {
                    Logger.WriteWarning(this.GetTag("OnUpdateSettings"), "Notification reinit is needed." + newSettings.SenderIds);
                    Logger.WriteDebug(this.GetTag("OnUpdateSettings"), "this.settings.SenderIds=" + this.settings.SenderIds);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteWarning(ex);
            }

            this.settings.SenderIds = newSettings.SenderIds;
            this.settings.CheckTimeout = newSettings.CheckTimeout;
        }

        /// <summary>
        /// Returns a payload that is replayed through the receiver right after registration; null
        /// or empty skips the replay.
        /// </summary>
        protected abstract string GetNotificationOpenedPayload();

        /// <summary>
        /// Called on resume before CheckForNotifications.
        /// </summary>
        protected abstract void ClearAllNotifications();

        /// <summary>
        /// The resume path ignores the returned flag.
        /// </summary>
        protected abstract bool CheckForNotifications();
    }
}
