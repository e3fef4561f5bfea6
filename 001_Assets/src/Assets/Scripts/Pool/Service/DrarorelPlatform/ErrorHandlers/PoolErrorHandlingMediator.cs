/*
 * Handles the platform SDK's network errors and session releases by picking a message, resolving
 * each error as retry or fail, and sometimes restarting the application. Unresolved errors sit in
 * a list, so only the first of a burst shows a message. A fatal session error switches on
 * auto-resolve, which fails every later error at once until OnUserConnected switches it off.
 * Messages are not drawn here but raised as an exception through the common observer.
 */
using Assets.Scripts.Common.Events.Exceptions;
using Assets.Scripts.Pool.Events;
using Drarorel;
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
using System.Collections.Generic;

namespace Assets.Scripts.Pool.Service.DrarorelPlatform.ErrorHandlers {

  public class PoolErrorHandlingMediator : IConnectivityStateHandler, IUserStateHandler, IConnectivityErrorHandler, IApplicationStartupErrorHandler, IRuntimeErrorHandler, IRuntimeStateHandler {
    
    private const string LogModule = "PoolErrorHandler.OnSessionReleased";

    /// <summary>
    /// While true, new errors are failed at once and never shown.
    /// </summary>
    private bool autoResolveErrors;
    private readonly List<NetErrorArgs> pendingErrors = new List<NetErrorArgs>();

    public void OnUserConnected(ConnectionSetup connectionSetup) {
      // A new connection ends the auto-resolve mode started by a fatal error.
      this.autoResolveErrors = false;
    }
    
    public void OnNetError(NetErrorArgs args) {

      // This is read before args is added, so it is true only when another error is still
      // unresolved.
      var alreadyShowingError = this.pendingErrors.Count > 0;

      if (this.autoResolveErrors) {
        // Errors failed in this mode never enter the pending list.
        args.Resolve(false);
        return;
      }
      else {
        this.pendingErrors.Add(args);
      }

      string messageKey = null;
      Dictionary<string, string> messageArgs = null;
      bool retry = true;
      bool restart = false;
      bool force = false;
      bool silent = false;
      MessageBoxArgs.SeverityTypes severity = MessageBoxArgs.SeverityTypes.Error;

      switch (args.Status) {
        // Server is being maintained.
        case ServiceErrorType.Maintenance:
          {
            // When another error is already pending, no box is shown and done runs at once, so
            // this error is retried silently.
            if (!alreadyShowingError) {
              messageKey = "SDK/OnNetError/Maintenance";
              messageArgs = new Dictionary<string, string> {
                    { "Info", args.Details.Message}
                  };
            }

            severity = MessageBoxArgs.SeverityTypes.Info;
            retry = true;
            restart = false;
            force = true;
            break;
          }

        case ServiceErrorType.ErrorCommunication:
        case ServiceErrorType.ApiObsolete:
        case ServiceErrorType.ErrorTimeout:
          {
            if (!alreadyShowingError) {
              messageKey = "SDK/OnNetError/Offline";
            }

            severity = MessageBoxArgs.SeverityTypes.Warning;
            retry = true;
            restart = false;
            break;
          }

        // The operation failed. Nothing we can do about it. Restart directly
        case ServiceErrorType.OperationFailure:
        // These fail and drop every other pending error at once; this one is resolved in done, and
        // then the application restarts (a session the server no longer knows, too: the restart
        // logs in again).
        case ServiceErrorType.SessionRequired:
        case ServiceErrorType.SessionBad:
        case ServiceErrorType.SessionReleased:
        case ServiceErrorType.ServerError:
          // messageKey stays null in this case, so no box appears before the restart.
          retry = false;
          restart = true;

          this.autoResolveErrors = true;
          foreach (var e in this.pendingErrors) {
            if (e != args)
              e.Resolve(false);
          }
          this.pendingErrors.RemoveAll(e => e != args);
          break;

        // Any other status shows nothing and is failed straight away.
        default:
          retry = false;
          restart = false;
          break;
      }

      // The Contains check covers errors already failed by the fatal branch. For example, if a
      // Maintenance box is open and SessionBad arrives, the Maintenance error is resolved false
      // and removed, and its later OK press skips Resolve.
      Action<string> done = logMsg => {
        if (this.pendingErrors.Contains(args))
          args.Resolve(retry);
        this.pendingErrors.Remove(args);
        if (restart) {
          ApplicationManager.Get<ApplicationSdk>().RestartApplication();
        }
      };

      // With a key, the outcome waits for the OK button; without one, it is decided now.
      if (messageKey != null) {
        ShowMessage(new MessageBoxArgs(severity, messageKey, messageArgs, new MessageBoxArgs.Button("SDK/General/OK", delegate {
          done.Invoke("ShowMessageBox done");
        }), force, silent));
      }
      else {
        done.Invoke("No MessageBox");
      }
    }

    public void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus) {
  
    }
  
    public void OnSessionReleased(SessionReleasedMode releaseType) {

      switch (releaseType) {
        
        // Overridden and System releases both force offline and ask the player. Yes lifts the
        // offline lock and reconnects, while No only logs and stays offline.
        case SessionReleasedMode.Overridden:
        {
          ContextContainer.CommunicatorSettings.ForceOffline(true);

          ShowMessage(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Info, "SDK/OnSessionReleased/Overridden", null, new MessageBoxArgs.Button[] {
            new MessageBoxArgs.Button("SDK/General/Yes", delegate {
              Logger.WriteDebug(LogModule, "Done, Forcing back");
              ContextContainer.CommunicatorSettings.ForceOffline(false);
              ConnectionSetup conn = ConnectionSetup.Create(PreferencesBase.Nid);
              // The new connection carries HadRecentlyDisconnected before Connect is called on the
              // multiplayer game context.
              conn.Flags |= ConnectSettingsFlags.HadRecentlyDisconnected;

              ((InstanceProvider.Get<IGameContext>() as IGameContextMultiplayer)).Connect(conn, null);
            }),
            new MessageBoxArgs.Button("SDK/General/No", delegate {
              Logger.WriteDebug(LogModule, "Done, Offline");
            })
          }, false, false));
          break;
        }

        // System reason
        case SessionReleasedMode.System:
        {
          ContextContainer.CommunicatorSettings.ForceOffline(true);

          ShowMessage(new MessageBoxArgs(MessageBoxArgs.SeverityTypes.Info, "SDK/OnSessionReleased/System", null, new MessageBoxArgs.Button[] {
            new MessageBoxArgs.Button("SDK/General/Yes", delegate {
              Logger.WriteDebug(LogModule, "Done, Forcing back");
              ContextContainer.CommunicatorSettings.ForceOffline(false);
              ConnectionSetup conn = ConnectionSetup.Create(PreferencesBase.Nid);
              conn.Flags |= ConnectSettingsFlags.HadRecentlyDisconnected;
              ((InstanceProvider.Get<IGameContext>() as IGameContextMultiplayer)).Connect(conn, null);
            }),
            new MessageBoxArgs.Button("SDK/General/No", delegate {
              Logger.WriteDebug(LogModule, "Done, Offline");
            })
          }, false, false));
          break;
        }

        // This mode only writes a debug log, and NewDeviceSuccess does nothing.
        case SessionReleasedMode.NewDeviceErrorAppeared:
        {
          Logger.WriteDebug(LogModule, "Done, Connect");
          break;
        }

        case SessionReleasedMode.NewDeviceSuccess:
        {
          break;
        }
      }
    }

    /// <summary>
    /// The box arguments are wrapped in a PlatformConnectionErrorException and passed to the
    /// observer's ThrowException.
    /// </summary>
    private void ShowMessage(MessageBoxArgs args) {
      CommonLocator.Observer.ThrowException(new PlatformConnectionErrorException(new PoolMessageBoxArgs(args)));
    }
  }
}
