/*
 * Reacts to failed user connects. UserConnectErrorState maps the result's status to one of three
 * outcomes: an error message box, a reconnect through the multiplayer game context, or an
 * app-store prompt. It returns false only for statuses it does not handle. OnUserConnectError
 * handles failures that carry an error instead of a status. When the server is connected, it
 * starts a 10-second timer that ends in a "connection unavailable" box. It also stores a callback
 * in DefaultErrorHandlingMediator.onConnectAction that stops that timer and reconnects.
 */
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Users;
using Drarorel.Net;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.SDK.Providers;
using Drarorel.SDK.Providers.Store;
using Drarorel.SDK.Runtime.StateHandling.ErrorHandling;
using Drarorel.SDK.UI;
using Drarorel.ClientSDK.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Logger = Drarorel.Diagnostics.Logger;

namespace Drarorel.ClientSDK.Comm
{
    /// <summary>
    /// Handles connection errors.
    /// If you need to change behaviour or add behaviour to any connect errors, write a new class implementing IUserConnectErrorHandler and replace this one completely or partially in DefaultErrorHandlingMediator.
    /// </summary>
    public class DefaultUserConnectErrorHandler : IUserConnectErrorHandler
    {

        #region Connect Error Handling
        /// <summary>
        /// Returns true when the status was handled here and false for any other status, with
        /// nothing shown. Cases either fill the notification fields for the finally block or handle
        /// the follow-up themselves and clear action.
        /// </summary>
        public bool UserConnectErrorState<TUser>(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            Logger.WriteTrace("UserConnectErrorState", string.Empty + args.Result.State.Status);
            // The default follow-up is a plain reconnect without the connection setup. Cases that
            // reconnect with changed settings, or must not reconnect at all, set this to null.
            Action action = () => { Logger.WriteTrace("UserConnectErrorState", "Done: Connect"); ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect((Action)null); };
            // A non-null text makes the finally block show an error box, with action on its OK
            // button; otherwise action runs at once.
            string notificationText = null;
            bool showRetryButton = false;
            Dictionary<string, string> notificationDetails = null;
            // The finally block runs on every exit from the switch, including the early return of
            // the default case, so the notification and follow-up steps sit in one place.
            try
            {
                switch (args.Result.State.Status)
                {
                    case ConnectStatusType.PairingNotSupported:
                        {
                            action = null;
                            // Shows the network and its ID; Retry reconnects with the same setup
                            // rather than a plain reconnect.
                            InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, "SDK/UserConnectErrorState/NetworkIdentifier", new Dictionary<string, string> { { "Network", connectionSetup.NetworkIdentifier.Network.ToString() }, { "NetworkID", connectionSetup.NetworkIdentifier.NetworkID } }, new MessageBoxArgs.Button("SDK/General/Retry", () => { Logger.WriteTrace("UserConnectErrorState", "Done - relogin"); ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup); }), true));
                            break;
                        }
                    case ConnectStatusType.GeneralError:
                        {
                            // Facebook general errors go to the token relogin flow instead of the
                            // generic error box.
                            if (connectionSetup.NetworkIdentifier.Network == NetworkType.Facebook)
                            {
                                FacebookFailed(args.Result.State.Message);
                                action = null;
                            }
                            else
                            {
                                notificationText = "SDK/UserConnectErrorState/GeneralError";
                                notificationDetails = new Dictionary<string, string> { { "Info", args.Result.State.Message } };
                                showRetryButton = true;
                            }
                            break;
                        }
                    case ConnectStatusType.Ban:
                        {
                            notificationText = "SDK/UserConnectErrorState/Banned";
                            // The ban fields are shown as details, and the OK button keeps the
                            // default reconnect.
                            notificationDetails = new Dictionary<string, string> {
                                { "Description", args.Result.State.Ban.Description },
                                { "Reason", args.Result.State.Ban.Reason },
                                { "Note", args.Result.State.Ban.Note },
                                { "BlockedUntil", args.Result.State.Ban.BlockedUntil.ToLongDateString() } };
                            // Passed as the last MessageBoxArgs argument in the finally block.
                            showRetryButton = true;
                            break;
                        }
                    case ConnectStatusType.SessionNotPossible:
                        {
                            action = null;
                            // Yes adds SessionForceUpdate to the existing flags and reconnects
                            // with the setup. No shows a waiting box whose OK reconnects with the
                            // setup as it was.
                            InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.None, "SDK/UserConnectErrorState/SessionAlreadyLive", null
                                , new MessageBoxArgs.Button("SDK/General/Yes", () => { Logger.WriteTrace("UserConnectErrorState", "Done: Connect SessionForceUpdate"); connectionSetup.Flags |= ConnectSettingsFlags.SessionForceUpdate; ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup); })
                                , new MessageBoxArgs.Button("SDK/General/No", () =>
                                {
                                    InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.None, "SDK/UserConnectErrorState/SessionWaiting", null
                                        , new MessageBoxArgs.Button("SDK/General/OK", () => { Logger.WriteTrace("UserConnectErrorState", "Done: Connect"); ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup); })));
                                })
                                ));
                            break;
                        }
                    case ConnectStatusType.NetworkNotConnected:
                        {
                            notificationText = "SDK/UserConnectErrorState/NetworkError";
                            showRetryButton = true;
                            break;
                        }
                    case ConnectStatusType.AccountForceLink:
                        {
                            Logger.WriteTrace("UserConnectErrorState", "Done: Connect AccountForceLink");

                            // For the Internal network, action is left as the plain reconnect,
                            // which the finally block invokes. For other networks, the reconnect
                            // carries the AccountDelete flag and a "pairing" property instead.
                            if (connectionSetup.NetworkIdentifier.Network != NetworkType.Internal)
                            {
                                action = null;
                                connectionSetup.Flags |= ConnectSettingsFlags.AccountDelete;
                                connectionSetup.Props.Add("pairing", true);
                                ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup);
                            }
                            break;
                        }
                    case ConnectStatusType.UpdateRequired:
                        {
                            // Forces offline mode and sends the user to the store; no reconnect
                            // follows.
                            ContextContainer.CommunicatorSettings.ForceOffline(true);
                            action = null;
                            OpenAppStore();
                            break;
                        }
                    default:
                        {
                            Logger.WriteTrace("UserConnectErrorState", "Done: Unknown error, Connecting.");
                            // Clearing action keeps the finally block from reconnecting before the
                            // caller sees false.
                            action = null;
                            return false;
                        }
                }
            }
            finally
            {
                if (notificationText != null)
                {
                    InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, notificationText, notificationDetails
                        , new MessageBoxArgs.Button("SDK/General/OK", action), showRetryButton));
                }
                else
                {
                    action?.Invoke();
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the passed status, not the current one. Example: a 300-character error message is
        /// cut to its first 128 characters. A null args, error or message shows an empty string.
        /// </summary>
        public void OnUserConnectError<TUser>(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            if (connectionStatus == ConnectionStatus.ServerConnected)
            {
                HandleConnectionProblem();
                return;
            }

            InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, "SDK/UserConnectErrorState/GeneralError", new Dictionary<string, string> { { "Info", args?.Error?.Message?.Substring(0, Math.Min(128, args.Error.Message.Length)) ?? string.Empty } }
                   , new MessageBoxArgs.Button("SDK/General/Retry", () => { ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect((Action)null); })));

        }
        /// <summary>
        /// Passes itself as the failure callback, so each failed relogin shows this box again until
        /// a login succeeds or the user disconnects Facebook.
        /// </summary>
        private void FacebookFailed(string message)
        {
            InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Warning, "SDK/UserConnectErrorState/FacebookInvalidToken", new Dictionary<string, string> { { "Info", message } }
                   , new MessageBoxArgs.Button("SDK/UserConnectErrorState/Relogin", () =>
                   {
                       ReloginFacebook(FacebookFailed);
                   })
                   , new MessageBoxArgs.Button("SDK/UserConnectErrorState/DisconnectFacebook", () => { Logger.WriteTrace("UserConnectErrorState", "Done"); ProviderContainer.GetSocial(NetworkType.Facebook).Logout(null); })));
        }
        /// <summary>
        /// Logs out first and starts the login inside the logout callback whatever its result.
        /// failAction is called only when the login reports a runtime error.
        /// </summary>
        private void ReloginFacebook(Action<string> failAction)
        {
            ProviderContainer.GetSocial(NetworkType.Facebook).Logout((RuntimeCompletion<VoidResult, SocialProviderErrorTypes> args) =>
            {
                ProviderContainer.GetSocial(NetworkType.Facebook).Login((RuntimeCompletion<VoidResult, SocialProviderErrorTypes> completion) =>
                {
                    if (completion.HasRuntimeError)
                    {
                        failAction?.Invoke(completion.RuntimeError.Message);
                    }
                });
            });
        }
        private void OpenAppStore()
        {
            InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.None, "SDK/UserConnectErrorState/ForceUpdate", null
                   , new[] { new MessageBoxArgs.Button("SDK/General/OK", () => { Logger.WriteTrace("UserConnectErrorState", "Done: OpenAppStore"); ProviderContainer.Get<StoreProviderBase>().OpenAppStore(); }) }));
        }
        /// <summary>
        /// After 10 seconds, clears the stored callback so a later connect no longer reaches this
        /// timer. Then shows an error box whose Retry starts the check again.
        /// </summary>
        private IEnumerator ConnectionUnavailableNotification()
        {
            yield return new WaitForSeconds(10f);
            DefaultErrorHandlingMediator.onConnectAction = null;
            InstanceProvider.Get<IMessageBoxProvider>().ShowMessageBox(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Error, "SDK/Connection/ConnectionUnavailable", null, new MessageBoxArgs.Button("SDK/General/Retry", HandleConnectionProblem)));
        }
        /// <summary>
        /// Checks the current status from CommunicatorSettings. When the server is connected, the
        /// reconnect waits for the stored callback, which also stops the timer. Otherwise it
        /// connects at once.
        /// </summary>
        private void HandleConnectionProblem()
        {
            if (ContextContainer.CommunicatorSettings.ConnectionStatus == ConnectionStatus.ServerConnected)
            {
                Coroutine coroutineReference = CoroutineManager.Instance.RunCoroutine(ConnectionUnavailableNotification());
                DefaultErrorHandlingMediator.onConnectAction = () =>
                {
                    CoroutineManager.Instance.StopCoroutine(coroutineReference);
                    ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect();
                };
            }
            else
            {
                ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect();
            }
        }
        #endregion
    }
}
