/*
 * Handles Facebook sign-in and sign-out through the platform's social provider. LoginFacebook
 * reports a cancellation or a failure as FbLogInFailedEvent with a reason, and a successful login
 * raises no event here. Logout signs out of Facebook and then reconnects the game context with the
 * Nid Powerguest setup, whatever the outcome. IsFacebook reads the network stored in the
 * preferences.
 */
using System;
using Pool = Assets.Scripts.Pool.Pool;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Data.Persisted;
using Drarorel.Diagnostics;
using Drarorel.Context;
using Drarorel.Multiplayer.Users;
using Drarorel.SDK;
using Drarorel.SDK.Providers;
using Drarorel.Multiplayer.Providers.Models;
using Drarorel.Runtime;
using Drarorel.Data;
using Drarorel.Net;
using Drarorel.Context.Game;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Game;

public class DrarorelPlatformLoginManager {

    private static RuntimeCompletionHandler<VoidResult, SocialProviderErrorTypes> loginCompletion;
    private static System.Action logoutCallback;

    public DrarorelPlatformLoginManager() {
    }

    /// <summary>
    /// Tells whether this user's network type is facebook or nid.
    /// </summary>
    /// <value><c>true</c> if is facebook; otherwise, <c>false</c>.</value>
    public bool IsFacebook {
        get {
            return PreferencesBase.Nid.Network == NetworkType.Facebook;
        }
    }
        
    /// <summary>
    /// Login flow for FACEBOOK as NetworkType.
    /// </summary>
    public void LoginFacebook() {
        // The Facebook provider is looked up on every call rather than kept in a field.
        ISocialProvider socialProvider = ProviderContainer.GetSocial(NetworkType.Facebook);

        // Cancellation is handled apart from other runtime errors, so it maps to Reason.Canceled
        // with no log entry, while other runtime errors and service errors are logged and map to
        // Reason.Failed.
        socialProvider.Login(delegate(RuntimeCompletion<VoidResult, SocialProviderErrorTypes> args) {
            if(args.HasRuntimeError) {
                if(args.RuntimeErrorType == SocialProviderErrorTypes.UserCancelled) {
                    HandleFbLoginCanceled();
                } else {
                    Logger.WriteError(
                        "DrarorelPlatformLoginManager.LoginFacebook", 
                        "Failed due to " + args.RuntimeError.ToLogMessage());
                    HandleFbLoginFailed(args.RuntimeError.Message);
                }
            } else if(args.HasServiceError) {
                Logger.WriteError(
                    "DrarorelPlatformLoginManager.LoginFacebook", 
                    "Failed due to " + args.ServiceError.ToLogMessage());
                HandleFbLoginFailed(args.ServiceError.Message);
            }
        });
    }

    public void Logout() {
        // Errors are only logged and do not stop the flow; the reconnect below runs on every path,
        // so a failed logout still ends in a reconnect with an empty completion.
        ProviderContainer.GetSocial(NetworkType.Facebook).Logout((args) => {
            if(args.HasRuntimeError) {
                Logger.WriteError(
                    "DrarorelPlatformLoginManager.LogoutFacebook", 
                    "Failed due to " + args.RuntimeError.ToLogMessage());
            } else if(args.HasServiceError) {
                Logger.WriteError(
                    "DrarorelPlatformLoginManager.LogoutFacebook", 
                    "Failed due to " + args.ServiceError.ToLogMessage());
            }
            // Log back in to the Nid network
            ContextContainer.GameContext.Connect(ConnectionSetup.Create(PreferencesBase.NidPowerguest), () => {});
        });
    }

    private void HandleFbLoginCanceled() {
        // Fires the event with Reason.Canceled, so listeners can tell a cancellation apart from
        // the Reason.Failed case below.
        Pool.Observer.FireEvent<FbLogInFailedEvent>(new FbLogInFailedEvent(Reason.Canceled));
    }

    private void HandleFbLoginFailed(string msg) {
        Pool.Observer.FireEvent<FbLogInFailedEvent>(new FbLogInFailedEvent(Reason.Failed));
    }
}
