/*
 * Shows dialogs for network, session and resource errors, and decides whether each failed network
 * request is retried or dropped and whether the application restarts. Each network error is held
 * in a pending list until a dialog button or an immediate path resolves it. A fatal error switches
 * the class into auto-resolve mode, where every later error is resolved without retry. That mode
 * lasts until OnUserConnected clears it. The static onConnectAction is a one-shot hook that runs
 * on the next change to the Connected status.
 */
namespace Drarorel.ClientSDK.Comm
{
    using Drarorel.Context;
    using Drarorel.Context.Game;
    using Drarorel.Data;
    using Drarorel.Data.Persisted;
    using Drarorel.Diagnostics;
    using Drarorel.Multiplayer.Channels;
    using Drarorel.Net;
    using Drarorel.Principal;
    using Drarorel.Runtime;
    using Drarorel.Runtime.Services;
    using Drarorel.Runtime.StateHandling;
    using Drarorel.SDK;
    using Drarorel.SDK.Runtime.StateHandling;
    using Drarorel.SDK.Runtime.StateHandling.ErrorHandling;
    using Drarorel.SDK.UI;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class DefaultErrorHandlingMediator : IConnectivityErrorHandler, IApplicationStartupErrorHandler, IConnectivityStateHandler, IUserStateHandler, IRuntimeErrorHandler, IRuntimeStateHandler
    {
        /// <summary>
        /// When true, OnNetError resolves every incoming error with retry false and shows nothing;
        /// it is set by the fatal branch and cleared in OnUserConnected.
        /// </summary>
        private bool autoResolveErrors;
        /// <summary>
        /// Static, so one pending action is shared by all instances; it runs at most once per
        /// assignment.
        /// </summary>
        public static Action onConnectAction;
        /// <summary>
        /// Errors that have been received but not yet resolved; a dialog callback checks membership
        /// here to learn whether its error is still open.
        /// </summary>
        private readonly List<NetErrorArgs> pendingErrors = new List<NetErrorArgs>();

        public void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
        {
            if ((newStatus == ConnectionStatus.Connected) && (onConnectAction != null))
            {
                // Clearing the field before invoking lets the action assign a new onConnectAction
                // without it being wiped afterwards.
                Action action = onConnectAction;
                onConnectAction = null;
                action();
            }
        }

        public void OnNetError(NetErrorArgs args)
        {
            // Read before the current error is added, so it tells whether this error starts a new
            // burst or arrives while others are still open.
            bool hadPendingErrors = this.pendingErrors.Count > 0;
            if (this.autoResolveErrors)
            {
                args.Resolve(false);
            }
            else
            {
                // Added before the switch so the fatal branch can tell this error apart from the
                // other pending ones.
                this.pendingErrors.Add(args);
                string messageKey = null;
                Dictionary<string, string> additionalMessages = null;
                bool retry = true;
                bool restart = false;
                bool silentClose = false;
                MessageBoxArgs.SeverityTypes severity = MessageBoxArgs.SeverityTypes.Error;
                switch (args.Status)
                {
                    case ServiceErrorType.Offline:
                    case ServiceErrorType.RemoteOffline:
                    case ServiceErrorType.RestoreAttempt:
                        // Only the first error of a burst gets a dialog. For example, a second
                        // Offline error arriving while the first dialog is open has no message
                        // key, so it is resolved at once with retry true.
                        if (!hadPendingErrors)
                        {
                            messageKey = "SDK/OnNetError/Offline";
                        }
                        severity = MessageBoxArgs.SeverityTypes.Warning;
                        retry = true;
                        restart = false;
                        break;

                    case ServiceErrorType.Maintenance:
                        if (!hadPendingErrors)
                        {
                            messageKey = "SDK/OnNetError/Maintenance";
                            // The server-supplied detail message is passed as the Info token for
                            // the localized maintenance text.
                            Dictionary<string, string> maintenanceTokens = new Dictionary<string, string>();
                            maintenanceTokens.Add("Info", args.Details.Message);
                            additionalMessages = maintenanceTokens;
                        }
                        severity = MessageBoxArgs.SeverityTypes.Information;
                        retry = true;
                        restart = false;
                        silentClose = true;
                        break;

                    case ServiceErrorType.ServerFatalError:
                    // A fatal error resolves and drops every other pending error without retry, and
                    // this one later triggers a restart. No dialog is shown because messageKey stays null.
                    case ServiceErrorType.ClientFatalEror:
                    case ServiceErrorType.LoggedOut:
                        retry = false;
                        restart = true;
                        this.autoResolveErrors = true;
                        foreach (NetErrorArgs pendingError in this.pendingErrors)
                        {
                            if (pendingError != args)
                                pendingError.Resolve(false);
                        }
                        // Afterwards the list holds only the current error, which done then
                        // resolves without retry before the restart.
                        this.pendingErrors.RemoveAll(e => e != args);
                        break;

                    // Any other status is resolved immediately with no retry, no restart and no
                    // dialog.
                    default:
                        retry = false;
                        restart = false;
                        break;
                }
                // Completes one error: it resolves the error with the chosen retry flag, removes
                // it from the pending list, and restarts the application for the fatal statuses.
                Action<string> done = delegate (string logMsg) {
                    // A fatal error arriving while this dialog is open has already resolved and
                    // removed this error, so the check stops it from being resolved a second time.
                    if (this.pendingErrors.Contains(args))
                        args.Resolve(retry);
                    this.pendingErrors.Remove(args);
                    if (restart)
                    {
                        ApplicationManager.Get<Drarorel.SDK.ApplicationSdk>().RestartApplication();
                    }
                };
                // Without a message key, done runs synchronously, before OnNetError returns.
                if (messageKey != null)
                {
                    MessageBoxArgs messageBoxArgs = new MessageBoxArgs(severity, messageKey, additionalMessages, new MessageBoxArgs.Button("SDK/General/OK", delegate {
                        done("ShowMessageBox done");
                    }), silentClose, false);
                    InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(messageBoxArgs);
                }
                else
                {
                    done("No MessageBox");
                }
            }
        }

        /// <summary>
        /// Normal release only logs. Overridden and System releases force the communicator offline
        /// and ask whether to reconnect. Any other mode does nothing.
        /// </summary>
        public void OnSessionReleased(SessionReleasedMode releaseType)
        {
            string messageKey = null;
            switch (releaseType)
            {
                case SessionReleasedMode.Normal:
                    Logger.WriteDebug("TestEventConsumer::OnSessionReleased", "Done, Connect", null, null, LogOutputFlags.Location, null);
                    break;

                case SessionReleasedMode.Overridden:
                    ContextContainer.CommunicatorSettings.ForceOffline(true);
                    messageKey = "SDK/OnSessionReleased/Overridden";
                    break;

                case SessionReleasedMode.System:
                    ContextContainer.CommunicatorSettings.ForceOffline(true);
                    messageKey = "SDK/OnSessionReleased/System";
                    break;
            }
            if (messageKey != null)
            {
                MessageBoxArgs messageBoxArgs = new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Information, messageKey, null, new MessageBoxArgs.Button[] {
                    new MessageBoxArgs.Button("SDK/General/Yes", delegate {
                        Logger.WriteDebug("TestEventConsumer::OnSessionReleased", "Done, Forcing back", null, null, LogOutputFlags.Location, null);
                        ContextContainer.CommunicatorSettings.ForceOffline(false);
                        // Choosing Yes lifts the forced offline state and reconnects with the
                        // stored Nid, with the OverrideSession flag added; choosing No leaves the
                        // client offline.
                        ConnectionSetup connectionSetup = ConnectionSetup.Create(PreferencesBase.Nid);
                        connectionSetup.Flags |= ConnectSettingsFlags.OverrideSession;
                        (InstanceProvider.Get<IGameContext>() as IGameContextMultiplayer).Connect(connectionSetup, null);
                    }),
                    new MessageBoxArgs.Button("SDK/General/No", delegate {
                        Logger.WriteDebug("TestEventConsumer::OnSessionReleased", "Done, Offline", null, null, LogOutputFlags.Location, null);
                    })
                }, false, false);
                InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(messageBoxArgs);
            }
        }

        public void OnUserConnected(ConnectionSetup connectionSetup)
        {
            // A fresh connection ends the auto-resolve mode started by a fatal error, so later
            // errors get dialogs again.
            this.autoResolveErrors = false;
        }

        /// <summary>
        /// Coroutine that shows a warning with the error text and then yields once per frame until
        /// OK is pressed, so a caller that yields on it waits until the dialog is dismissed.
        /// </summary>
        protected IEnumerator OnResourceSystemError(string error)
        {
            Logger.WriteDebug("ErrorHandlingMediator", "OnResourceSystemError: " + error, null, null, LogOutputFlags.Location, null);
            bool errorEncountered = true;
            MessageBoxArgs messageBoxArgs = new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Warning, "SDK/ResourceSystem/General", new Dictionary<string, string> { 
                { 
                    "Info",
                    error
                }
            }, new MessageBoxArgs.Button("SDK/General/OK", delegate {
                errorEncountered = false;
            }), false, false);
            InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(messageBoxArgs);
            while (errorEncountered)
            {
                yield return null;
            }
        }
    }
}
