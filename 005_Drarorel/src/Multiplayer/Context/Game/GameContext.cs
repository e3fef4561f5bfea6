/*
 * Connects a user to the game server and keeps the connected user and game models for the rest of
 * the client. Connect first establishes the transport, then runs a private PerformConnectArgs
 * object through Init and Perform: it may fetch a guest ID, decides whether the old session can be
 * resumed, logs in, stores the returned network identifiers in preferences and then requests the
 * game data. Results come back through four delegates bound to this context's private handlers.
 * Those handlers notify the plugins, the providers and the abstract On* hooks, and they send each
 * hook to the main thread. The constructor also wires server event types to the event consumers,
 * and RestoreSession runs a priority login without the game request or callbacks.
 */
using System;
using Drarorel.Communication;
using Drarorel.Core;
using Drarorel.Core.Runtime.Tasks;
using Drarorel.Data;
using Drarorel.Data.Bonus;
using Drarorel.Multiplayer;
using Drarorel.Runtime;
using Drarorel.Runtime.StateHandling;
using Drarorel.Runtime.Services;
using Drarorel.Serialization;
using Drarorel.Utilities;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Bonus.Events;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Events;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Games.Events;
using Drarorel.Multiplayer.Languages.Events;
using Drarorel.Multiplayer.Payments.Events;
using Drarorel.Multiplayer.Plugins;
using Drarorel.Multiplayer.Products.Events;
using Drarorel.Multiplayer.Providers;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Runtime.Events.Notifications;
using Drarorel.Multiplayer.Servers.Events;
using Drarorel.Multiplayer.Tracing.Events;
using Drarorel.Multiplayer.Users;
using PlatformType = Drarorel.Multiplayer.Users.PlatformType;
using Persisted = Drarorel.Data.Persisted;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Net;
using Drarorel.Net.Servers;
using Drarorel.Net.Services;
using Drarorel.Principal;
using Drarorel.Runtime.Events;
using Drarorel.Runtime.Models;
using Drarorel.Runtime.Tasks;
using Drarorel.Collections;

namespace Drarorel.Multiplayer.Context.Game
{
    /// <summary>
    /// Generic over the user, game, event consumer, game profile, product and trophy types, so
    /// derived contexts get strongly typed User and Game models. The `new()` constraints let shared
    /// code create these models.
    /// </summary>
    public abstract class GameContext<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy>
        : GameContextBase<TEventConsumer>, IGameContextMultiplayer
        where TUser : UserModel, new()
        where TGame : ClientGame<TGameProfile, TProduct, TTrophy>, IClientGame, new()
        where TEventConsumer : EventConsumer<TUser>, new()
        where TGameProfile : ISerializable, new()
        where TProduct : GameProduct, new()
        where TTrophy : GameTrophy, new()
    {
        /// <summary>
        /// Current user model; PerformConnectArgs.Perform receives it by ref and replaces it with
        /// the user returned by a successful login.
        /// </summary>
        protected TUser user;
        /// <summary>
        /// Current game model. PerformConnectArgs.GetGame reads it through ContextContainer to send
        /// its entity versions, and GameReceived merges newer data into it.
        /// </summary>
        protected TGame game;
        /// <summary>
        /// Handles room data events and is given a fallback handler for event types that have no
        /// registered handler.
        /// </summary>
        internal EventDataConsumer eventDataConsumer;
        /// <summary>
        /// Handles notification data events; RegisterNotificationEvent adds typed handlers to it.
        /// </summary>
        internal NotificationEventDataConsumer notificationEventDataConsumer;
        
        /// <summary>
        /// Session ID seen at the last successful connect, compared in UserConnected to decide
        /// whether the session is new.
        /// </summary>
        string lastSessionID;
        /// <summary>
        /// Setup used by the previous Connect call. It is set in Connect's finally block even when
        /// that attempt failed, and the next Init compares against it.
        /// </summary>
        ConnectionSetup lastConnectionSetup;

        public abstract void Init();

        /// <summary>
        /// One connect attempt. The caller builds it with the session, guest ID and transport
        /// status, calls Init to bind the callbacks and prepare IDs, then calls Perform, which logs
        /// in, updates preferences and communicator settings, fetches the game and reports the
        /// outcome.
        /// </summary>
        private class PerformConnectArgs
        {
            /// <summary>
            /// Receives the fetched game, or on failure whatever game value GetGame holds at that
            /// point.
            /// </summary>
            internal delegate void GameReceivedDlg(TGame gameArgs);
            /// <summary>
            /// Receives the final transport status, the raw connect result (possibly null) and the
            /// setup that was actually used.
            /// </summary>
            internal delegate void UserConnectedDlg(
                ConnectionStatus connectionStatus, 
                CompletionArgs<ConnectResult<TUser>> userArgs,
                ConnectionSetup connectionSetup);

            private ConnectionStatus connectionStatus;
            private ConnectionSetup connectionSetup;
            /// <summary>
            /// Last server reply; stays null if the transport was not online or the connect call
            /// never invoked its callback.
            /// </summary>
            private CompletionArgs<ConnectResult<TUser>> connectResult;
            /// <summary>
            /// Computed in Connect from connectResult and forced to false if PerformConnect throws;
            /// it selects the success or error path in Perform.
            /// </summary>
            private bool connectSuccess;
            /// <summary>
            /// Session ID sent to the server. Init may set it to null, but
            /// connectionSetup.sessionID keeps the original value, so Perform can still detect that
            /// the server returned a different session.
            /// </summary>
            private string sessionID;
            /// <summary>
            /// Zero means no guest ID is known yet; while online, Init then asks the application
            /// service for one.
            /// </summary>
            private long guestID;
            private GameReceivedDlg gameReceived;
            private GameReceivedDlg gameReceivedError;
            private UserConnectedDlg userConnected;
            private UserConnectedDlg userConnectError;
            private Func<ConnectionSetup, ConnectionSetup> updateConnectionSetup;
            /// <summary>
            /// A priority connect uses PriorityConnect and skips the communicator update, the game
            /// fetch and both user callbacks.
            /// </summary>
            private bool isPriorityConnect;

            internal PerformConnectArgs(ConnectionSetup connectionSetup, string sessionID, long guestID, ConnectionStatus connectionStatus, bool isPriorityConnect=false)
            {
                this.connectionSetup = connectionSetup;
                this.sessionID = sessionID;
                // Copies the session into the setup as well, because Perform later compares
                // connectionSetup.sessionID with the session the server returns.
                this.connectionSetup.sessionID = sessionID;
                this.guestID = guestID;
                this.connectionStatus = connectionStatus;
                connectResult = null;
                this.isPriorityConnect = isPriorityConnect;
            }

            private bool IsOnline
            {
                get { return connectionStatus == ConnectionStatus.Online; }
            }

            public CompletionArgs<ConnectResult<TUser>> ConnectResult
            {
                get { return connectResult; }
            }

            public bool ConnectSuccess
            {
                get { return connectSuccess; }
            }

            /// <summary>
            /// Binds the result callbacks and prepares IDs. It must run before Perform, because
            /// Perform calls the delegates without checking them for null. Returns this so that
            /// construction, Init and Perform can be chained.
            /// </summary>
            internal PerformConnectArgs Init(ConnectionSetup connectionSetupPrevious,
                GameReceivedDlg gameReceived, GameReceivedDlg gameReceivedError,
                UserConnectedDlg userConnected, UserConnectedDlg userConnectError,
                Func<ConnectionSetup, ConnectionSetup> updateConnectionSetup)
            {
                this.gameReceived = gameReceived;
                this.gameReceivedError = gameReceivedError;
                this.userConnected = userConnected;
                this.userConnectError = userConnectError;
                this.updateConnectionSetup = updateConnectionSetup;

                // A guest ID is requested only while online and when none was passed in; any
                // failure is logged and the attempt continues with guest ID zero.
                if (IsOnline && guestID == 0)
                {
                    using (IApplicationService appService = ServiceProvider.Get<IApplicationService>())
                    {
                        try
                        {                        
                            appService.SetExecutionMode(true);

                            ConnectSettingsContext settings = new ConnectSettingsContext();
                            // TryGet may return null; the request is then sent with default
                            // settings rather than failing.
                            GameContextSetup gameContextSetup = InstanceProvider.TryGet<GameContextSetup>();
                            if (gameContextSetup != null)
                            {
                                settings.Domain = gameContextSetup.UserDomain;
                                settings.Platform = (PlatformType)gameContextSetup.Platform;
                                settings.ClientVersion = gameContextSetup.ClientVersion;
                                settings.Language = gameContextSetup.Language;
                                settings.SettingKey = gameContextSetup.GameSettingsKey;
                                settings.Props = new CustomTable() { { "sourceID", gameContextSetup.SourceID } };
                            }

                            // The guest ID is updated in memory and in preferences only on
                            // success, and only if the callback has run by the time Connect builds
                            // its settings.
                            appService.NextGuestID(settings, args =>
                            {
                                if (!args.HasError)
                                {
                                    guestID = Persisted.PreferencesBase.GuestID = args.Result.Value;
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            Drarorel.Diagnostics.Logger.WriteError(ex, "GameContext.PerformConnectArgs.Init");
                        }
                    }
                }

                // The previous session is dropped when the identity changed. Example: the last
                // setup used Facebook and this one uses PowerGuest with an ID and token; the
                // networks differ, ClearSessionID returns true, and the server gets no session ID
                // to resume.
                if (StringUtil.IsNotNullOrEmpty(sessionID) && ClearSessionID(connectionSetupPrevious))
                    sessionID = null;

                return this;
            }

            /// <summary>
            /// Returns true when the old session must not be resumed: there is no current
            /// identifier, a PowerGuest identifier lacks its ID or token, or the network or network
            /// ID differs from the previous setup. With no previous identifier, the session is
            /// kept.
            /// </summary>
            private bool ClearSessionID(ConnectionSetup connectionSetupPrevious)
            {
                if (connectionSetup == null || connectionSetup.networkIdentifier == null)
                    return true;

                if (connectionSetup.networkIdentifier.Network == NetworkType.PowerGuest)
                {
                    if (StringUtil.IsNullOrEmpty(connectionSetup.networkIdentifier.NetworkID) || 
                        StringUtil.IsNullOrEmpty(connectionSetup.networkIdentifier.Token))
                    {
                        return true;
                    }
                }

                if (connectionSetupPrevious == null || connectionSetupPrevious.networkIdentifier == null)
                    return false;

                if (connectionSetupPrevious.networkIdentifier.Network != connectionSetup.networkIdentifier.Network)
                    return true;

                if (!StringUtil.IsEquals(
                    connectionSetupPrevious.networkIdentifier.NetworkID,
                    connectionSetup.networkIdentifier.NetworkID))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Runs the whole attempt. Errors in the login part are logged, not thrown. For
            /// non-priority connects the finally block still fetches the game and invokes exactly
            /// one of userConnected or userConnectError, so callers always get a result.
            /// </summary>
            internal void Perform(ref TUser user)
            {
                try
                {
                    UpdateConnectionSetup();

                    PerformConnect();

                    if (connectSuccess)
                    {
                        // Replaces the caller's user field through the ref parameter before the
                        // context setup and the saved copy are updated.
                        user = connectResult.Result.User;
                        ContextContainer.GameContext.Setup.Update(user);

                        if (user.Update(connectResult.Result.User, connectResult.Result.SessionID))
                        {
                            user.Save();
                        }

                        // If the server returned a session other than the one we asked to resume,
                        // the server-side state was not kept, so the whole game context is reset.
                        if (StringUtil.IsNotNullOrEmpty(connectionSetup.sessionID) &&
                            !StringUtil.IsEquals(connectionSetup.sessionID, connectResult.Result.SessionID))
                        {
                            ContextContainer.GameContext.Reset();
                        }

                        if (!isPriorityConnect)
                        {
                            // Same comparison as above; it tells the communicator settings whether
                            // the server side changed.
                            bool serverChange = StringUtil.IsNotNullOrEmpty(connectionSetup.sessionID) &&
                                !StringUtil.IsEquals(connectionSetup.sessionID, connectResult.Result.SessionID);

                            ContextContainer.CommunicatorSettings.Update(
                                connectResult.Result.Server, serverChange, true, ConnectionType.Game);

                            // If the game connection type did not come online, the update is
                            // retried once with the personal connection type.
                            if (ContextContainer.CommunicatorSettings.ConnectionStatus != ConnectionStatus.Online &&
                                ContextContainer.CommunicatorSettings.ConnectionType == ConnectionType.Game)
                            {
                                ContextContainer.CommunicatorSettings.Update(
                                    connectResult.Result.Server, serverChange, true, ConnectionType.Personal);
                            }
                        }

                        // Friend listeners are set after every successful login; a failure here is
                        // only logged and does not change connectSuccess.
                        using (IChannelService channelService = ServiceProvider.Get<IChannelService>())
                        {
                            channelService.SetListenersToFriends(args =>
                            {
                                if (args.HasError)
                                {
                                    Drarorel.Diagnostics.Logger.WriteWarning("GameContext.SetListenersToFriends",
                                        "Error setting listener to friends! " + args.Error);
                                }
                            });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Drarorel.Diagnostics.Logger.WriteError(ex, "GameContext.PerformConnectArgs.Perform");
                }
                finally
                {
                    // The game is requested even after a failed login so that gameReceivedError
                    // still fires; GetGame itself only calls the server when connectSuccess is
                    // true.
                    if (!isPriorityConnect)
                    {
                        try
                        {
                            GetGame();
                        }
                        catch (Exception ex)
                        {
                            Drarorel.Diagnostics.Logger.WriteError(ex, "GameContext.PerformConnectArgs.Perform");
                        }
                        finally
                        {
                            if (connectSuccess)
                            {
                                userConnected(ContextContainer.CommunicatorSettings.ConnectionStatus, connectResult, connectionSetup);
                            }
                            else
                            {
                                userConnectError(ContextContainer.CommunicatorSettings.ConnectionStatus, connectResult, connectionSetup);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The context's override can replace the setup, but only while online, so offline
            /// attempts keep the caller's setup.
            /// </summary>
            private void UpdateConnectionSetup()
            {
                if (updateConnectionSetup != null && IsOnline)
                {
                    connectionSetup = updateConnectionSetup(connectionSetup);
                }
            }

            /// <summary>
            /// Logs in and records network identifiers in preferences. A PowerGuest identifier
            /// returned by the server becomes the saved PowerGuest identifier and clears the
            /// regular one. With no returned identifier and a non-PowerGuest setup, the setup's
            /// identifier is saved instead.
            /// </summary>
            private void PerformConnect()
            {
                try
                {
                    if (IsOnline && Connect())
                    {
                        if (connectResult.Result.Nid != null)
                        {
                            if (connectResult.Result.Nid.Network == NetworkType.PowerGuest)
                            {
                                Persisted.PreferencesBase.NidPowerguest = connectResult.Result.Nid;
                                Persisted.PreferencesBase.Nid = null;
                            }
                        }
                        else if(connectionSetup.networkIdentifier.Network != NetworkType.PowerGuest)
                        {
                            Persisted.PreferencesBase.Nid = connectionSetup.networkIdentifier;

                            // The ClearNidPowerguest flag lets a regular-network login also drop
                            // the saved PowerGuest identifier.
                            if (connectionSetup.Flags.Contains(ConnectSettingsFlags.ClearNidPowerguest))
                            {
                                Persisted.PreferencesBase.NidPowerguest = null;
                            }
                        }

                        // The server answered a PowerGuest login with a user from another network.
                        // The PowerGuest identity is discarded and the login is repeated with no
                        // network, no flags and no session, and any new PowerGuest identifier from
                        // that second reply is saved.
                        if (connectResult.Result.User.Network != NetworkType.PowerGuest &&
                            connectionSetup.networkIdentifier.Network == NetworkType.PowerGuest)
                        {
                            Persisted.PreferencesBase.NidPowerguest = null;
                            connectionSetup.networkIdentifier = new NetworkIdentifier(NetworkType.None, null, null);
                            connectionSetup.Flags = ConnectSettingsFlags.None;
                            // Clearing the session here also stops Perform from treating this
                            // login as a server change.
                            connectionSetup.sessionID = null;

                            if (Connect())
                            {
                                if (connectResult.Result.Nid != null &&
                                    connectResult.Result.Nid.Network == NetworkType.PowerGuest)
                                {
                                    Persisted.PreferencesBase.NidPowerguest = connectResult.Result.Nid;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Drarorel.Diagnostics.Logger.WriteError(ex, "GameContext.PerformConnectArgs.PerformConnect");
                    connectSuccess = false;
                }
            }

            /// <summary>
            /// Requests game data, sending the entity versions of the game held by the current
            /// context. On failure it passes the game variable as it is, which the callback may
            /// already have set to args.Result, to gameReceivedError.
            /// </summary>
            private void GetGame()
            {
                TGame game = ContextContainer.GetGameContext<GameContext<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy>>().game;
                bool gameSuccess = false;

                try
                {
                    if (connectSuccess)
                    {
                        using (IApplicationService appService = ServiceProvider.Get<IApplicationService>())
                        {
                            appService.SetExecutionMode(true);
                            appService.GetGame<TGame>(game.GetEntityVersions(),
                                args =>
                                {
                                    // The game counts as received only when there is no error and
                                    // a result is present.
                                    gameSuccess = !args.HasError && args.Result != null;
                                    game = args.Result;
                                });
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex, "GameContext.PerformConnectArgs.GetGame");
                    gameSuccess = false;
                }
                finally
                {
                    if (gameSuccess)
                        gameReceived(game);
                    else
                        gameReceivedError(game);
                }
            }

            /// <summary>
            /// Builds the connect settings from GameContextSetup, this attempt's session and guest
            /// ID, and the communicator's protocol version. It then sends a normal or priority
            /// connect and returns the computed success, which is also stored in connectSuccess.
            /// </summary>
            private bool Connect()
            {
                try
                {
                    GameContextSetup setup = InstanceProvider.Get<GameContextSetup>();

                    // When the setup already has props, deviceInfo is added to that same table, so
                    // the setup object is changed too.
                    CustomTable props = connectionSetup.Props ?? new CustomTable();
                    props.Add("deviceInfo", setup.DeviceInfo);

                    ConnectSettingsContext connectSettings = new ConnectSettingsContext
                    {
                        GameKey = setup.GameID,
                        Language = setup.Language,
                        Domain = setup.UserDomain,
                        Platform = (PlatformType)setup.Platform,
                        Props = props,
                        Nid = connectionSetup.NidPowerguest,
                        Flags = connectionSetup.Flags,
                        SessionID = sessionID,
                        ClientVersion = setup.ClientVersion,
                        Version = ContextContainer.CommunicatorSettings.ProtocolVersion,
                        SettingKey = setup.GameSettingsKey,
                        GuestID = guestID
                    };

                    // The `as` cast yields null if the registered service is not a ChannelService;
                    // the resulting exception is caught below and the call returns false.
                    using (ChannelService channel = ServiceProvider.Get<IChannelService>() as ChannelService)
                    {
                        channel.SetExecutionMode(true);
                        if (isPriorityConnect)
                            channel.PriorityConnect<TUser>(null, true, connectionSetup.NetworkIdentifier, connectSettings, args => { connectResult = args;});
                        else
                            channel.Connect<TUser>(connectionSetup.NetworkIdentifier, connectSettings, args => { connectResult = args; });
                    }

                    // Success needs a reply with a result and no error, where the state is absent
                    // or None. Example: a reply with Status other than None counts as a failure
                    // even though HasError is false, and UserConnectError then offers it to
                    // UserConnectErrorState.
                    return connectSuccess = connectResult != null && !connectResult.HasError && connectResult.Result != null &&
                        (connectResult.Result.State == null || connectResult.Result.State.Status == ConnectStatusType.None);
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex, "PerformConnectArgs.Connect");
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates placeholder user and game models before any connect, so the User and Game
        /// properties are never null at first. Event registration runs here, so OnRegisterEvents
        /// overrides execute before any derived constructor body.
        /// </summary>
        protected GameContext()
        {
            user = CreateEmptyUser();
            game = CreateEmptyGame();
            RegisterEvents();
            ((Locator)ContainerProvider.Instance).Register<IBonusManager, BonusManager<TUser>>(LocatorMode.Singleton, () => new BonusManager<TUser>());
            BonusManager<TUser> manager = InstanceProvider.Get<BonusManager<TUser>>();
            ContextContainer.Register(manager, 1000);
            
            eventDataConsumer = InstanceProvider.Get<EventDataConsumer>();
            // Room events with no registered handler go to UnregistredDataEventInternal instead of
            // being dropped silently.
            eventDataConsumer.Locator.RegisterUnregisteredPerformHandler(UnregistredDataEventInternal);
            
            notificationEventDataConsumer = InstanceProvider.Get<NotificationEventDataConsumer>();
            notificationEventDataConsumer.Locator.RegisterUnregisteredPerformHandler(UnregistredNotificationDataEventInternal);
        }

        public GameContextSetup Setup
        {
            get { return InstanceProvider.Get<GameContextSetup>(); }
        }

        public virtual long GuestID
        {
            get { return Persisted.PreferencesBase.GuestID; }
        }

        public long UserIndex
        {
            // The guest ID stands in for the user index until the server assigns one. Example:
            // user.Index 0 and a saved GuestID 42 give 42; after login with Index 7 it gives 7.
            get { return this.user == null || user.Index == 0 ? GuestID : user.Index; }
        }

        public string SessionID
        {
            // Null before any login and after Disconnect, because OnDisconnected clears the user's
            // session.
            get { return this.user == null ? null : this.user.SessionID; }
        }

        public TUser User
        {
            get { return user; }
        }

        public TGame Game
        {
            get { return game; }
        }

        public IClientGame ClientGame
        {
            get { return game; }
        }

        /// <summary>
        /// Returns a fixed 1000, overriding the base class value.
        /// </summary>
        public override int TimerIntervalMilis
        {
            get { return 1000; }
        }

        protected abstract void OnGameReceived();

        protected abstract void OnGameReceivedError();

        protected abstract void OnUserConnected(ConnectionStatus connectionStatus, 
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup, bool newSession);

        protected abstract void OnUserConnectError(
            ConnectionStatus connectionStatus, 
            CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup);

        /// <summary>
        /// Called on the main thread when the server replied without error but with a connect
        /// state; returning true means the state was handled and OnUserConnectError is not called.
        /// </summary>
        protected virtual bool UserConnectErrorState(
            ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args,
            ConnectionSetup connectionSetup)
        {
            return false;
        }

        protected abstract void OnUserDisconnected(ConnectionSetup connectionSetup, TUser user);

        protected abstract TUser CreateEmptyUser();

        protected abstract TGame CreateEmptyGame();

        /// <summary>
        /// Default hook for PerformConnectArgs: a null setup is replaced by one built from the
        /// saved PowerGuest identifier, and any other setup is returned unchanged.
        /// </summary>
        protected virtual ConnectionSetup UpdateConnectionSetup(ConnectionSetup connectionSetup)
        {
            return connectionSetup ?? ConnectionSetup.Create(Persisted.PreferencesBase.NidPowerguest);
        }

        protected virtual void OnRegisterEvents()
        {
        }

        protected virtual void OnRegisterNotificationEvents()
        {
        }

        /// <summary>
        /// Reconnects with the last saved regular network identifier.
        /// </summary>
        public void Connect(System.Action onFinished = null)
        {
            Connect(ConnectionSetup.Create(Persisted.PreferencesBase.Nid), onFinished);
        }

        /// <summary>
        /// Returns at once and does the work on a thread-pool task: it establishes the transport,
        /// runs one connect attempt, queues a push notification report and finally posts onFinished
        /// to the main thread, whether or not the attempt succeeded.
        /// </summary>
        public void Connect(IConnectionSetup setup, System.Action onFinished = null)
        {
            if (setup == null)
            {
                setup = ConnectionSetup.Create(Persisted.PreferencesBase.Nid);
                Logger.WriteWarning("GameContext.Connect", 
                    "Connection setup was not provided! Defaulting to last used network identifier values.");
            }

            System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    DateTime start = DateTime.UtcNow;
                    ConnectionStatus connectionStatus = ContextContainer.CommunicatorSettings.EstablishConnection(true);
                    // Connection problems are reported to the tracing fallback except when the
                    // status is Online or Timeout, and only if a fallback action is set.
                    if (connectionStatus != ConnectionStatus.Online && connectionStatus != ConnectionStatus.Timeout &&
                        Server.tracingFallbackAction != null)
                    {
                        ConnectionFallbackData data = new ConnectionFallbackData();
                        data.Add("80", connectionStatus.ToString());
                        Server.tracingFallbackAction(new ConnectivityIssueItem(
                            ConnectivityIssueType.Connection, DateTimeUtil.SubtractNow(start), data));
                    }

                    // Sends the current session and guest ID, compares against the previous setup
                    // and binds this context's private handlers. Perform writes the logged-in user
                    // back into the user field.
                    new PerformConnectArgs(setup as ConnectionSetup, SessionID, GuestID, 
                        connectionStatus)
                        .Init(lastConnectionSetup, GameReceived, GameReceivedError, 
                            UserConnected, UserConnectError, UpdateConnectionSetup)
                        .Perform(ref user);
                    try
                    {
                        ContextContainer.GameContext.AddTask(new ReportOpenedPushNotificationTask(DateTime.UtcNow));
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex, "GameContext.Connect.ReportOpenedPushNotification");
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteError(ex, "GameContext.Connect", "Error performing User.Connect!");
                }
                finally
                {
                    // Stored even on failure, so the next Init compares against the setup that was
                    // last attempted.
                    lastConnectionSetup = setup as ConnectionSetup;

                    if (onFinished != null)
                        ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadEnqueue(onFinished);
                }
            });
        }

        /// <summary>
        /// Runs a priority login synchronously on the calling thread, with the saved regular
        /// identifier, no session and the current transport status. It does not update communicator
        /// settings, fetch the game or raise the user callbacks; the result is just whether the
        /// login succeeded.
        /// </summary>
        public bool RestoreSession()
        {
            var args = new PerformConnectArgs(ConnectionSetup.Create(Persisted.PreferencesBase.Nid), null,
                    GuestID, ContextContainer.CommunicatorSettings.ConnectionStatus, true);

            try
            {
                args.Perform(ref user);
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "GameContext.RestoreSession", "Error performing User.Connect!");
            }

            return args.ConnectSuccess;
        }

        public void SetUserLanguage(string languageCode)
        {
            // Changes only the language sent by later connect and guest ID requests.
            InstanceProvider.Get<GameContextSetup>().Language = languageCode;
        }

        public void OnFacebookLogout()
        {
            // Only a connected Facebook user drops the saved regular identifier, so the next
            // parameterless Connect does not log in with Facebook again.
            if (StringUtil.IsNotNullOrEmpty(SessionID))
            {
                if (this.user.Network == NetworkType.Facebook)
                    Persisted.PreferencesBase.Nid = null;
            }
        }

        /// <summary>
        /// Does nothing without a session. Otherwise it disconnects the channel, raises
        /// OnUserDisconnected and clears the user's session, then resets memory and managers.
        /// </summary>
        public void Disconnect()
        {
            if (StringUtil.IsNullOrEmpty(SessionID))
                return;

            using (IChannelService activeChannel = ServiceProvider.Get<IChannelService>())
            {
                activeChannel.SetExecutionMode(true);
                activeChannel.Disconnect();
            }

            OnDisconnected();
            ApplicationManager.Get<ApplicationFrameworkCore>().Reset(ResetFlags.Memory | ResetFlags.Manager);
        }

        private void UserConnected(ConnectionStatus connectionStatus, 
            CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup)
        {
            // Computed before lastSessionID is updated. Example: lastSessionID "A" and SessionID
            // "B" gives true; a reconnect that resumes "A" gives false; an empty value on either
            // side always gives true.
            bool newSession = string.IsNullOrEmpty(lastSessionID) || 
                string.IsNullOrEmpty(SessionID) || lastSessionID != SessionID;

            try
            {
                // The application, plugins, providers and text state handler are notified on the
                // current thread; an error in one of them skips those that follow but not the
                // derived hook below.
                ApplicationManager.Get<ApplicationMultiplayer>().UserConnected();
                PluginsContainer.UserConnectedInternal(connectionStatus, args, connectionSetup, newSession);
                ProviderManager.OnUserConnected(
                    args == null || args.Result == null || args.Result.User == null ? null : args.Result.User,
                    connectionSetup, InstanceProvider.Get<GameContextSetup>());
                var textStateHandler = InstanceProvider.TryGet<ITextStateHandler>();
                if (textStateHandler != null)
                {
                    textStateHandler.OnUserConnected();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "GameContext.UserConnected");
            }

            try
            {
                lastSessionID = SessionID;
                // The derived hook runs on the main thread, after lastSessionID has been updated.
                ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() =>
                    OnUserConnected(connectionStatus, args, connectionSetup, newSession));
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "GameContext.UserConnected.OnUserConnected");
            }
        }

        /// <summary>
        /// Providers are told there is no user. A reply without error that carries a connect state
        /// goes first to UserConnectErrorState, and OnUserConnectError runs only if that returns
        /// false or throws.
        /// </summary>
        private void UserConnectError(ConnectionStatus connectionStatus, 
            CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup)
        {
            ProviderManager.OnUserConnected(null, connectionSetup, InstanceProvider.Get<GameContextSetup>());

            bool contextPerformed = false;

            try
            {
                if (args != null && !args.HasError &&
                    args.Result != null)
                {
                    if (args.Result.State != null)
                    {
                        try
                        {
                            // The bool returned by the override is taken from what
                            // MainThreadExecute returns.
                            contextPerformed = (bool)ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(
                                () => UserConnectErrorState(connectionStatus, args, connectionSetup));
                        }
                        catch (Exception ex)
                        {
                            Logger.WriteError(ex, "GameContext.UserConnectError.State");
                        }
                    }
                }
            }
            finally
            {
                if (!contextPerformed)
                {
                    try
                    {
                        ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(
                            () => OnUserConnectError(connectionStatus, args, connectionSetup));
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteError(ex, "GameContextBase.OnUserConnectError");
                    }
                }
            }
        }

        /// <summary>
        /// Merges the fetched game into the stored model and saves only when Update reports a
        /// change. Providers get the fetched instance, and the derived hook runs on the main
        /// thread.
        /// </summary>
        private void GameReceived(TGame game)
        {
            if (this.game.Update(game))
            {
                this.game.Save();
            }

            try
            {
                ProviderManager.OnGameReceived(game);
                ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() => OnGameReceived());
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "GameContextBase.OnGameReceived");
            }
        }

        private void GameReceivedError(TGame game)
        {
            try
            {
                // Providers get null, whatever game value was passed in.
                ProviderManager.OnGameReceived(null);
                ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(() => OnGameReceivedError());
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "GameContextBase.OnGameReceived");
            }
        }

        /// <summary>
        /// The hook is dispatched with the user before its session is cleared. Update(null, null)
        /// then empties the user's session, so SessionID becomes null.
        /// </summary>
        private void OnDisconnected()
        {
            ApplicationManager.Get<ApplicationFrameworkCore>().Dispatcher.MainThreadExecute(
                () => OnUserDisconnected(null, user));

            this.user.Update(null, null);
        }

        /// <summary>
        /// Maps each server event type to a handler, mostly on the event consumer from the base
        /// class. Room and notification data go to their own consumers. The two virtual hooks run
        /// in separate try blocks, so a failure in one does not skip the other.
        /// </summary>
        private void RegisterEvents()
        {
            RegisterEvent<SessionReleasedEventData>((short)EventType.SessionReleased, eventConsumer.SessionReleasedInternal);
            RegisterEvent<MessageEventData>((short)EventType.Message, eventConsumer.MessageInternal);
            RegisterEvent<EventData>((short)EventType.Data, eventConsumer.DataInternal);
            RegisterEvent<CustomEventData>((short)EventType.Custom, eventConsumer.CustomInternal);
            RegisterEvent<ApplicationModifiedEventData>((short)EventType.ApplicationModified, eventConsumer.ApplicationModifiedInternal);
            RegisterEvent<GameModifiedEventData>((short)EventType.GameModified, eventConsumer.GameModifiedInternal);
            RegisterEvent<StringsModifiedEventData>((short)EventType.StringsModified, eventConsumer.GameStringsModifiedInternal);
            RegisterEvent<TraceModifiedEventData>((short)EventType.TraceModified, OnTraceModified);
            RegisterEvent<CdnModifiedEventData>((short)EventType.CdnModified, OnCdnModified);
            RegisterEvent<PaymentEventData>((short)EventType.Payment, eventConsumer.PaymentInternal);
            RegisterEvent<UserStateChangeEventData>((short)EventType.UserStateChange, eventConsumer.UserStateChangeInternal);
            RegisterEvent<FriendsChangedEventData>((short)EventType.FriendsChanged, eventConsumer.FriendsChangedInternal);
            RegisterEvent<ChatMessagesEventData>((short)EventType.Chat, eventConsumer.ChatMessagesInternal);
            RegisterEvent<RoomMessage>((short)EventType.RoomDataEvent, (time, message) =>
                eventDataConsumer.IncomingEvent(time, message));
            RegisterEvent<UserChangeEventData<TUser>>((short)EventType.UserChange, eventConsumer.UserChangeInternal);
            RegisterEvent<UserProductsEventData<UserProduct>>((short)EventType.UserProducts, eventConsumer.UserProductsInternal);
            RegisterEvent<ClaimBonusEventData>((short)EventType.BonusCollected, eventConsumer.ClaimBonusInternal);
            RegisterEvent<UserNotificationEventData>((short)EventType.Notification, eventConsumer.NotificationInternal);
            // Notification data goes to the typed notification consumer first and then to the
            // general event consumer.
            RegisterEvent<NotificationEventData>((short)EventType.NotificationData, (time, message) =>
            {
                notificationEventDataConsumer.IncomingEvent(time, message);
                eventConsumer.NotificationMessageInternal(time, message);
            });
            
            try
            {
                OnRegisterEvents();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "GameContext.OnRegisterEvents", "Error performing events registration!");
            }
            
            try
            {
                OnRegisterNotificationEvents();
            }
            catch (Exception ex)
            {
                Logger.WriteError(ex, "GameContext.OnRegisterEvents", "Error performing events registration!");
            }
        }
        
        /// <summary>
        /// Logs room events that have no handler and passes them on to the user's current room
        /// manager, if any.
        /// </summary>
        private void UnregistredDataEventInternal(DateTime dateTime, ISerializable unknown, short type)
        {
            Logger.WriteWarning("GameContext.UnregistredDataEvent", "Unregistred data (room) event of type " + type + " received! EventData: " +
                (unknown == null ? "null" : unknown.ToString()));
            if (user.currentRoomManager != null)
            {
                user.currentRoomManager.OnUnregisteredEvent(dateTime, unknown, type);
            }
        }
        
        /// <summary>
        /// Same fallback for notification events: logged, then passed to the current room manager.
        /// </summary>
        private void UnregistredNotificationDataEventInternal(DateTime dateTime, ISerializable unknown, short type)
        {
            Logger.WriteWarning("GameContext.UnregistredNotificationDataEventInternal", "Unregistred data (notification) event of type " + type + " received! EventData: " +
                (unknown == null ? "null" : unknown.ToString()));
            if (user.currentRoomManager != null)
            {
                user.currentRoomManager.OnUnregisteredEvent(dateTime, unknown, type);
            }
        }

        private void OnTraceModified(DateTime dateTime, TraceModifiedEventData eventData)
        {
            // The logger's tracing descriptor is updated only when the game reports that the
            // descriptor changed.
            if (game.Update(eventData.Descriptor))
            {
                Logger.UpdateTracingDescriptor(eventData.Descriptor.Value);
            }
        }

        private void OnCdnModified(DateTime dateTime, CdnModifiedEventData eventData)
        {
            // The game model decides whether the new CDN descriptor is applied; the result is not
            // used.
            game.Update(eventData.Descriptor);
        }

        /// <summary>
        /// Returns null if the current user is not a TUser1.
        /// </summary>
        public TUser1 GetUser<TUser1>()
            where TUser1 : UserModel
        {
            return user as TUser1;
        }

        public TGame1 GetGame<TGame1>()
            where TGame1 : class, IClientGame
        {
            return game as TGame1;
        }

        /// <summary>
        /// Returns null when there is no user, no current room manager, or the manager is not a T.
        /// </summary>
        protected T GetRoomManager<T>() where T : class
        {
            return user == null ? null : user.currentRoomManager as T;
        }

        /// <summary>
        /// Resets the base context first, then the user model; the user instance itself is kept.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            if (user != null)
                user.Reset();
        }

        /// <summary>
        /// Adds a typed handler for one notification type ID; a null handler is passed to the
        /// locator as it is.
        /// </summary>
        public void RegisterNotificationEvent<T>(short typeID, Action<NotificationEventState, T> performHandler = null)
            where T : class, ISerializable, new()
        {
            this.notificationEventDataConsumer.Locator.Register(typeID, performHandler);
        }
    }
}
