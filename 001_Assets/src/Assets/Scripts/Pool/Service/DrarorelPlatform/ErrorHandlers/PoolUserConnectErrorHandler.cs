/*
 * Turns failed user-connect results from the Drarorel multiplayer SDK into dialogs and reconnect
 * attempts. UserConnectErrorState switches on the result's connect status and hands each listed
 * status to one private handler. OnUserConnectError handles a failure that is judged by connection
 * status alone. Every dialog is built as MessageBoxArgs and passed through ShowMessage, and most
 * button callbacks call Connect on the multiplayer game context again, either with the failed
 * ConnectionSetup or without one. The only state kept between calls is the pending reconnect
 * coroutine, which lets at most one delayed connection check run at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Drarorel.ClientSDK.Core;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Data;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Multiplayer.Users;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.SDK;
using Drarorel.SDK.Providers;
using Drarorel.SDK.Providers.Store;
using Drarorel.SDK.Runtime.StateHandling.ErrorHandling;
using Drarorel.SDK.UI;
using Drarorel.Net;
using UnityEngine;
using Assets.Scripts.Common.Events.Exceptions;
using Assets.Scripts.Pool.Events;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.ErrorHandlers
{
    /// <summary>
    /// Error handler - resolves connection problem which occurs during
    /// connect process on Drarorel Platform.
    /// </summary>
    class PoolUserConnectErrorHandler : IUserConnectErrorHandler
    {
        /// <summary>
        /// Holds the running ConnectionUnavailableNotification coroutine, or null when none is
        /// pending. HandleConnectionProblem starts a coroutine only while this is null, and the
        /// coroutine sets it back to null when it finishes.
        /// </summary>
        private Coroutine reconnectDialogCoroutine;


        /// <summary>
        /// Resolves error state using Drarorel UI dialog.
        /// </summary>
        public bool UserConnectErrorState<TUser>(
            ConnectionStatus connectionStatus,
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", string.Empty + args.Result.State.Status);

            try
            {
                // Each listed status is handled and makes the method return true. An unlisted
                // status falls to default, which only writes a trace through OnUnknownError and
                // returns false.
                switch (args.Result.State.Status)
                {
                    case ConnectStatusType.NetIdentifier:
                        OnNetIdentifier<TUser>(args, connectionSetup);
                        break;
                    case ConnectStatusType.Error:
                        OnError<TUser>(args, connectionSetup);
                        break;
                    case ConnectStatusType.Banned:
                        OnBanned<TUser>(args, connectionSetup);
                        break;
                    case ConnectStatusType.SessionAlreadyLive:
                        OnSessionAlreadyLive<TUser>(args, connectionSetup);
                        break;
                    case ConnectStatusType.NetworkError:
                        OnNetworkError<TUser>(args, connectionSetup);
                        break;
                    case ConnectStatusType.RequireForceNetworkAccountLink:
                        OnRequireForceNetworkAccountLink<TUser>(args, connectionSetup);
                        break;
                    case ConnectStatusType.ForceUpdateRequire:
                        OnForceUpdateRequire<TUser>(args, connectionSetup);
                        break;
                    default:
                        OnUnknownError<TUser>(args, connectionSetup);
                        return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from a handler, including one thrown while building its dialog, is
                // logged here. The method then reports the state as unhandled by returning false
                // instead of letting the exception escape.
                Drarorel.Diagnostics.Logger.WriteError(ex, "PoolUserConnectErrorHandler.UserConnectErrorState", "Error when resolving error state.");
                OnUnknownError<TUser>(args, connectionSetup);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Displays appropriate error message based on ConnectionStatus given as argument.
        /// </summary>
        public void OnUserConnectError<TUser>(
            ConnectionStatus connectionStatus,
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            // An offline-ready status takes the delayed check path instead of a dialog. Every
            // other status shows the general error with a Retry button that reconnects without the
            // original setup.
            if (connectionStatus == ConnectionStatus.ReadyOffline)
            {
                HandleConnectionProblem();
            }
            else
            {
                // The Info entry holds at most the first 128 characters of the error message. A
                // 300-character message is cut to 128, a 50-character one is kept whole, and a
                // null args or Error gives an empty string.
                ShowMessage(new MessageBoxArgs(
                    MessageBoxArgs.SeverityTypes.Error,
                    "SDK/UserConnectErrorState/GeneralError",
                    new Dictionary<string, string>
                    {
                        { "Info", args != null && args.Error != null
                                ? args.Error.Message.Substring(0, Math.Min(128, args.Error.Message.Length)) : string.Empty}
                    },
                    new MessageBoxArgs.Button("SDK/General/Retry", () => ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect((Action)null))));
            }
        }



        /// <summary>
        /// NetId from the Network login is invalid
        /// </summary>
        private void OnNetIdentifier<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            // Shows the network name and ID taken from the setup. Retry reconnects with the same
            // ConnectionSetup rather than through the parameterless Connect helper.
            ShowMessage(new MessageBoxArgs(
                MessageBoxArgs.SeverityTypes.Error,
                "SDK/UserConnectErrorState/NetworkIdentifier",
                new Dictionary<string, string> { 
                    { "Network", connectionSetup.NetworkIdentifier.Network.ToString() },
                    { "NetworkID", connectionSetup.NetworkIdentifier.NetworkID }
                },
                new MessageBoxArgs.Button("SDK/General/Retry", () =>
                    {
                        Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done - relogin");
                        ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup, null);
                    }),
                isPreventive: true));
        }

        private void OnSessionAlreadyLive<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            // Yes sets SessionForceUpdate on a local ConnectionSetup variable and then reconnects.
            // No chains a second, waiting dialog whose OK reconnects with connectionSetup as it
            // was given.
            ShowMessage(new MessageBoxArgs(
                MessageBoxArgs.SeverityTypes.Information,
                "SDK/UserConnectErrorState/SessionAlreadyLive",
                null, new MessageBoxArgs.Button(
                    "SDK/General/Yes",
                    () =>
                    {
                        Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done: Connect SessionForceUpdate");
                        ConnectionSetup tmpConnectionSetup = connectionSetup;
                        tmpConnectionSetup.Flags = tmpConnectionSetup.Flags | ConnectSettingsFlags.SessionForceUpdate;
                        ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup, null);
                    }),
                new MessageBoxArgs.Button(
                    "SDK/General/No",
                    () =>
                    {
                        ShowMessage(new MessageBoxArgs(
                            MessageBoxArgs.SeverityTypes.Information,
                            "SDK/UserConnectErrorState/SessionWaiting",
                            null, new MessageBoxArgs.Button(
                                "SDK/General/OK",
                                () =>
                                {
                                    Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done: Connect");
                                    ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup, null);
                                })));
                    })));
        }

        private void OnRequireForceNetworkAccountLink<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done: Connect AccountForceLink");

            // Device logins are left alone: nothing is changed, no dialog is shown and no
            // reconnect is made, though the trace above is still written.
            if (connectionSetup.NetworkIdentifier.Network != NetworkType.Device)
            {
                // For every other network, the force-link flag and a pairing property are added to
                // the setup before reconnecting with it, so the retry carries both.
                connectionSetup.Flags = connectionSetup.Flags | ConnectSettingsFlags.NetworkAccountForceLink;
                connectionSetup.Props.Add("pairing", true);

                ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(connectionSetup, null);
            }
        }

        private void OnForceUpdateRequire<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            // Offline mode is forced before the update dialog appears, and neither step
            // reconnects. The only way forward offered is the store, opened from the dialog's OK.
            ContextContainer.CommunicatorSettings.ForceOffline(true);

            OpenAppStore();
        }

        /// <summary>
        /// User has been banned.
        /// </summary>
        private void OnBanned<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            // All four ban fields are read from the result. BlockedUntil is formatted with
            // ToLongDateString, so its text follows the current culture. OK reconnects without the
            // original setup.
            ShowMessage(new MessageBoxArgs(
                MessageBoxArgs.SeverityTypes.Error,
                "SDK/UserConnectErrorState/Banned",
                new Dictionary<string, string>
                {
                    { "Description", args.Result.State.Ban.Description},
                    { "Reason", args.Result.State.Ban.Reason},
                    { "Note", args.Result.State.Ban.Note},
                    { "BlockedUntil", args.Result.State.Ban.BlockedUntil.ToLongDateString()},
                },
                new MessageBoxArgs.Button("SDK/General/OK", () => Connect()),
                isPreventive: true));
        }

        private void OnNetworkError<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            ShowMessage(new MessageBoxArgs(
                MessageBoxArgs.SeverityTypes.Error,
                "SDK/UserConnectErrorState/NetworkError",
                null, new MessageBoxArgs.Button("SDK/General/OK", () => Connect()),
                isPreventive: true));
        }

        private void OnError<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            // Facebook logins get the relogin-or-disconnect warning instead of the general error,
            // and the result's message is passed on as its Info.
            if (connectionSetup.NetworkIdentifier.Network == NetworkType.Facebook)
            {
                FacebookFailed(args.Result.State.Message);
            }
            else
            {
                ShowMessage(new MessageBoxArgs(
                    MessageBoxArgs.SeverityTypes.Error,
                    "SDK/UserConnectErrorState/GeneralError",
                    new Dictionary<string, string>
                    {
                        { "Info", args.Result.State.Message }
                    },
                    new MessageBoxArgs.Button("SDK/General/OK", () => Connect()),
                    isPreventive: true));
            }
        }

        private void OnUnknownError<TUser>(
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup) where TUser : UserModel, new()
        {
            // Writes a trace only: this code shows no dialog and starts no connection.
            Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done: Unknown error, Connecting.");
        }

        private void Connect()
        {
            Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done: Connect");

            // Passes only a null completion callback and no ConnectionSetup. This differs from the
            // handlers that call Connect(connectionSetup, null) to reuse the failed setup.
            ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect((Action)null);
        }

        private void FacebookFailed(string message)
        {
            // Relogin passes this method as the failure callback. Each failed relogin therefore
            // shows this warning again with the new error text, until a relogin ends without an
            // error or the user picks Disconnect.
            ShowMessage(new MessageBoxArgs(
                MessageBoxArgs.SeverityTypes.Warning,
                "SDK/UserConnectErrorState/FacebookInvalidToken",
                new Dictionary<string, string>
                {
                    { "Info", message }
                },
                new MessageBoxArgs.Button("SDK/UserConnectErrorState/Relogin", () => ReloginFacebook(FacebookFailed)),
                new MessageBoxArgs.Button("SDK/UserConnectErrorState/DisconnectFacebook", () =>
                {
                    Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done");
                    // Disconnect only logs out of Facebook, with no callback, and no reconnect
                    // follows from this code.
                    ProviderContainer.GetSocial(NetworkType.Facebook).Logout(null);
                })));
        }

        private void ReloginFacebook(Action<string> failAction)
        {
            // Logs out first and starts the login only inside the logout callback, so the login is
            // never requested before the logout has reported back.
            ProviderContainer.GetSocial(NetworkType.Facebook).Logout((args) =>
                {
                    ProviderContainer.GetSocial(NetworkType.Facebook).Login((completion) =>
                        {
                            // A service error is checked before a runtime error, so when both are
                            // set only the service message reaches failAction. A completion with
                            // neither error triggers nothing further here.
                            if (completion.HasServiceError)
                            {
                                Drarorel.Diagnostics.Logger.WriteError("PoolUserConnectErrorHandler.ReloginFacebook", "Failed due service error: " + completion.ServiceError);
                                Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done");
                                // A null failAction means the error is only logged and no dialog
                                // is shown again.
                                if (failAction != null)
                                {
                                    failAction(completion.ServiceError.Message);
                                }
                            }
                            else if (completion.HasRuntimeError)
                            {
                                Drarorel.Diagnostics.Logger.WriteError("PoolUserConnectErrorHandler.ReloginFacebook", "Failed due runtime error: " + completion.RuntimeError);
                                Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done");
                                if (failAction != null)
                                {
                                    failAction(completion.RuntimeError.Message);
                                }
                            }
                        });
                });
        }

        private void OpenAppStore()
        {
            // The dialog has a single OK button, which opens the app store through the registered
            // StoreProviderBase.
            ShowMessage(new MessageBoxArgs(
                MessageBoxArgs.SeverityTypes.Information,
                "SDK/UserConnectErrorState/ForceUpdate",
                null, new MessageBoxArgs.Button("SDK/General/OK", () =>
                    {
                        Drarorel.Diagnostics.Logger.WriteTrace("UserConnectErrorState", "Done: OpenAppStore");

                        ProviderContainer.Get<StoreProviderBase>().OpenAppStore();
                    })));
        }

        private IEnumerator ConnectionUnavailableNotification()
        {
            // The connection status is read only after this ten-second wait, not at the moment the
            // problem was reported.
            yield return new WaitForSeconds(10f);

            // If the client is still not connected, ConnectionUnavailable is shown, and its Retry
            // runs HandleConnectionProblem again. If the connection came back during the wait, the
            // client reconnects directly.
            if (ContextContainer.CommunicatorSettings.ConnectionStatus != ConnectionStatus.Connected)
            {
                ShowMessage(new MessageBoxArgs(
                        MessageBoxArgs.SeverityTypes.Error,
                        "SDK/Connection/ConnectionUnavailable",
                        null,
                        new MessageBoxArgs.Button("SDK/General/Retry", HandleConnectionProblem)));
            }
            else
            {
                ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(null, null);
            }

            // Cleared last, after any dialog is shown, so a Retry pressed on that dialog finds
            // null and can start a fresh ten-second check.
            reconnectDialogCoroutine = null;
        }

        private void HandleConnectionProblem()
        {
            // When already connected, the reconnect happens at once. Otherwise a delayed check is
            // started unless one is already pending, so repeated calls within the ten seconds add
            // nothing.
            if (ContextContainer.CommunicatorSettings.ConnectionStatus != ConnectionStatus.Connected)
            {
                if (reconnectDialogCoroutine == null)
                {
                    reconnectDialogCoroutine = CoroutineManager.Instance.RunCoroutine(
                        ConnectionUnavailableNotification());
                }
            }
            else
            {
                ContextContainer.GetGameContext<IGameContextMultiplayer>().Connect(null, null);
            }
        }

        private void ShowMessage(MessageBoxArgs args)
        {
            // Every dialog in this class goes through here. The args are wrapped in
            // PoolMessageBoxArgs inside a PlatformConnectionErrorException and handed to
            // CommonLocator.Observer.ThrowException rather than shown directly.
            CommonLocator.Observer.ThrowException(new PlatformConnectionErrorException(new PoolMessageBoxArgs(args)));
        }
    }
}
