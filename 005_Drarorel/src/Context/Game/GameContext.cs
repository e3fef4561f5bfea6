/*
 * Keeps the client's current user and game models, routes server events to handlers, and drives
 * connecting and disconnecting a player. Connect hands the work to a background delegate. There a
 * PerformConnectArgs is built, and its Init may fetch a guest ID and clears a session ID that has
 * no usable network identifier. Results come back through GameReceived, GameReceivedError,
 * UserConnected and UserConnectError, which pass the abstract hooks to the main-thread dispatcher.
 * The user and game fields, lastSessionID and the PreferencesBase values (GuestID, Nid,
 * NidPowerguest) are shared across these paths. The constructor wires events and the bonus
 * manager, and OnApplicationStart later replaces both models with stored data.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics.CodeAnalysis;

using Drarorel;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Multiplayer;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Utilities;
using Drarorel.Collections;
using Drarorel.SocialNetworking;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Games;
using Drarorel.Serialization;
using Drarorel.Runtime.Model;
using Drarorel.Runtime.Events;
using Drarorel.Diagnostics;
using Drarorel.Net;
using Drarorel.Data;
using Drarorel.Data.Bonus;
using Drarorel.Data.Persisted;
using Drarorel.Multiplayer.Channels;
using Drarorel.Multiplayer.Channels.Results;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Languages;
using Drarorel.Multiplayer.Servers;
using Drarorel.Notifications;
using Drarorel.Multiplayer.Users.Events;
using Drarorel.Multiplayer.Channels.Events;
using Drarorel.Multiplayer.Games.Events;
using Drarorel.Multiplayer.Languages.Events;
using Drarorel.Multiplayer.Tracing.Events;
using Drarorel.Multiplayer.Servers.Events;
using Drarorel.Multiplayer.Payments.Events;
using Drarorel.Multiplayer.Bonus.Events;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Products.Events;

namespace Drarorel.Context.Game
{
	public abstract partial class GameContext<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy> : GameContextBase<TEventConsumer>, IGameContext, IGameContextMultiplayer
		where TUser : UserModel, new()
		where TGame : ClientGame<TGameProfile, TProduct, TTrophy>, IClientGame, new()
		where TEventConsumer : EventConsumer<TUser>, new()
		where TGameProfile : ISerializable, new()
		where TProduct : GameProduct, new()
		where TTrophy : GameTrophy, new()
	{
		protected TUser user;
		protected TGame game;

		internal EventDataConsumer eventDataConsumer;

		protected GameContext()
			: base()
		{
			// Both models exist from construction on, so UserIndex, SessionID and the event
			// handlers have objects to read before OnApplicationStart swaps in the stored copies.
			this.user = new TUser();
			this.game = new TGame();

			// OnRegisterEvents is virtual and runs from inside this constructor, so an override
			// runs before the derived class's own constructor body has executed.
			RegisterEvents();

			((Locator)ContainerProvider.Get<IInstanceLocator>(true)).Register<IBonusManager, BonusManager<TUser>>(LocatorMode.Singleton, () => {
				// Factory for the singleton registration; it runs only when the locator needs to
				// create the BonusManager instance.
				return new BonusManager<TUser>();
			}).InstanceOf<BonusManager<TUser>>();
			ContextContainer.Register(InstanceProvider.Get<BonusManager<TUser>>(), 1000);

			// Room events with no registered perform handler are sent to
			// UnregistredDataEventInternal, which passes them on to the current room manager.
			this.eventDataConsumer = InstanceProvider.Get<EventDataConsumer>();
			this.eventDataConsumer.Locator.RegisterUnregisteredPerformHandler(UnregistredDataEventInternal);
		}

		public GameContextSetup Setup
		{
			get
			{
				return InstanceProvider.Get<GameContextSetup>();
			}
		}

		/// <summary>
		/// GuestID parameter required for player to be able to login to the server.
		/// </summary>
		public virtual Int64 GuestID
		{
			get
			{
				return PreferencesBase.GuestID;
			}
		}

		/// <summary>
		/// Current user ID value. Equals GuestID or UserID in case of user defined ID
		/// </summary>
		public Int64 UserIndex
		{
			get
			{
				// A user Index of 0 counts as no user-defined ID, so for example Index 0 with
				// GuestID 42 gives 42, while Index 7 gives 7.
				return (this.user != null) && (this.user.Index != 0) ? this.user.Index : GuestID;
			}
		}

		/// <summary>
		/// Current player session ID value
		/// </summary>
		public string SessionID
		{
			get
			{
				// Null when there is no user object, and Disconnect treats that the same as having
				// no session.
				return this.user != null ?this.user.SessionID : null;
			}
		}

		/// <summary>
		/// Logged in user
		/// </summary>
		public TUser User
		{
			get
			{
				return this.user;
			}
		}

		/// <summary>
		/// Current game settings and state
		/// </summary>
		public TGame Game
		{
			get
			{
				return this.game;
			}
		}

		/// <summary>
		/// Timer interval, in milliseconds - 1000
		/// </summary>
		public override int TimerIntervalMilis
		{
			get
			{
				// The base context's timer ticks once per second.
				return 1000;
			}
		}

		protected abstract void OnGameReceived();
		protected abstract void OnGameReceivedError();
		protected abstract void OnUserConnected(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup, bool newSession);
		protected abstract void OnUserDisconnected(ConnectionSetup connectionSetup, TUser user);
		protected virtual void OnUserConnectError(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup)
		{
		}

		protected virtual bool UserConnectErrorState(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup)
		{
			// Both branches only break, so the base version returns false for every status.
			// UserConnectError then always goes on to OnUserConnectError unless an override
			// returns true.
			switch (args.Result.State.Status)
			{
				case ConnectStatusType.NetworkIdentifier:
					break;
				default:
					break;
			}

			return false;
		}

		private string lastSessionID;

		private void UserConnected(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup)
		{
			Logger.WriteEvent(0, "User.Connect", "sdk", "system", null, null, 0, 123, 456, 789, null, null, null, new CustomTable() { { "hell", "yes" } });

			try
			{
				// The notification token is read on the main thread and copied to the user only
				// when a manager is registered and the token is non-empty.
				ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
				{
					INotificationManager notificationManager = InstanceProvider.TryGet<INotificationManager>();
					if (notificationManager != null)
					{
						string token = notificationManager.GetRegistrationIdToken();
						if ((this.user != null) && token.IsNotNullOrEmpty())
						{
							this.user.SetNotificationToken(token);
						}
					}
				});
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception, "GameContext.NotificationToken");
			}

			try
			{
				// A session counts as new when either ID is empty or the two differ. For example,
				// last "a" and current "a" gives false, and last null and current "a" gives true.
				// The current ID is then remembered for the next connect.
				var newSession = string.IsNullOrEmpty(lastSessionID) || string.IsNullOrEmpty(SessionID) || lastSessionID != SessionID;
				lastSessionID = SessionID;

				ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
				{
					this.OnUserConnected(connectionStatus, args, connectionSetup, newSession);
				});
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception, "GameContext.UserConnected");
			}
		}

		private void UserConnectError(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> args, ConnectionSetup connectionSetup)
		{
			// Becomes true only when an override of UserConnectErrorState reports the error state
			// as handled, which suppresses OnUserConnectError in the finally block.
			bool handled = false;

			try
			{
				// Null args while not online is expected (no connect was attempted), so it is only
				// traced; null while online is logged as an error.
				if (args == null)
				{
					if (connectionStatus != ConnectionStatus.Online)
					{
						Logger.WriteTrace("GameContext.UserConnectError.null", "UserConnect not performed with connectionStatus " + connectionStatus);
					}
					else
					{
						Logger.WriteError("GameContext.UserConnectError.null", "Result is null!");
					}
				}
				else if (!args.HasError)
				{
					if (args.Result == null)
					{
						Logger.WriteError("GameContext.UserConnectError.Result", "Connect result is null!");
					}
					else if (args.Result.State != null)
					{
						Logger.WriteError("GameContext.UserConnectError.State", "Connect result state: " + args.Result.State);

						try
						{
							// The cast to bool relies on the dispatcher returning the value
							// produced by the lambda, which is UserConnectErrorState's result.
							handled = (bool)ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
							{
								return this.UserConnectErrorState(connectionStatus, args, connectionSetup);
							});
						}
						catch (Exception exception)
						{
							Logger.WriteError(exception, "GameContext.UserConnectError.State");
						}
					}
					else if (args.Result.User == null)
					{
						Logger.WriteError("GameContext.UserConnectError.State", "Connect result has null user!");
					}
				}
			}
			finally
			{
				// Because this sits in finally, OnUserConnectError still fires after a logged
				// exception above, unless the error was marked handled.
				if (!handled)
				{
					try
					{
						ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
						{
							this.OnUserConnectError(connectionStatus, args, connectionSetup);
						});
					}
					catch (Exception exception)
					{
						Logger.WriteError(exception, "GameContextBase.OnUserConnectError");
					}
				}
			}
		}

		/// <summary>
		/// Connect user to app server. Async.
		/// </summary>
		public void Connect(Action onFinished = null) {
			// Reconnects with the network identifier saved in preferences.
			Connect(ConnectionSetup.Create(PreferencesBase.Nid), onFinished);
		}

		/// <summary>
		/// Connect user to app server. Async.
		/// </summary>
		/// <param name="setup">Connection setup data.</param>
		/// <param name="onFinished">Call back after network operation is finished.</param>
		public void Connect(IConnectionSetup setup, Action onFinished = null)
		{
			// BeginInvoke runs this handler asynchronously, so Connect returns at once and
			// onFinished runs on that background thread rather than the main thread.
			Action performHandler = delegate
			{
				try
				{
					ConnectionStatus connectionStatus = ContextContainer.CommunicatorSettings.EstablishConnection(true);
					// If setup is not a ConnectionSetup, the cast yields null and the
					// constructor's write to its sessionID throws, which the catch below logs.
					PerformConnectArgs performArgs = new PerformConnectArgs(
						setup as ConnectionSetup,
						SessionID,
						GuestID,
						connectionStatus);

					performArgs.Init(
						GameReceived,
						GameReceivedError,
						UserConnected,
						UserConnectError).Perform(ref this.user);
				}
				catch (Exception exception)
				{
					Logger.WriteError(exception, "GameContext.Connect", "Error performing User.Connect!");
				}
				finally
				{
					// onFinished is called in finally, so it runs whether the connect succeeded,
					// failed or threw.
					if (onFinished != null) {
						onFinished();
					}
				}
			};

			performHandler.BeginInvoke(null, null);
		}

		/// <summary>
		/// Disconnect user from app server. Async.
		/// </summary>
		public void Disconnect()
		{
			// With no session there is nothing to close on the server, so neither the disconnect
			// hook nor the framework reset runs.
			if (StringUtil.IsNullOrEmpty(SessionID))
			{
				return;
			}

			using (IChannelService serviceInstance = ServiceProvider.Get<IChannelService>())
			{
				serviceInstance.SetExecutionMode(true);

				serviceInstance.Disconnect(null);
			}

			// The disconnect hook and the user update happen before the application framework is
			// reset.
			OnDisconnected();
			ApplicationManager.Get<ApplicationFramework>().Reset();
		}

		/// <summary>
		/// Logged in user of selected type
		/// </summary>
		public TUser1 GetUser<TUser1>() where TUser1: UserModel
		{
			// The as-cast returns null when the stored user is not a TUser1, rather than throwing.
			return this.user as TUser1;
		}

		public TGame1 GetGame<TGame1>() where TGame1 : class, IClientGame, new()
		{
			return this.game as TGame1;
		}

		protected virtual TGame LoadDefaultGame()
		{
			return new TGame();
		}

		public override void OnApplicationStart()
		{
			try
			{
				// LoadDefaultGame supplies the fallback game; if loading throws, a fresh TGame
				// replaces the field so the context keeps a usable object.
				this.game.Load<TGame>(LoadDefaultGame);
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception, "GameContext.OnApplicationStart", "Error loading game object data from storage.");
				this.game = new TGame();
			}

			try
			{
				// Same recovery as for the game: a load failure is logged and leaves a brand-new
				// TUser in place.
				this.user.Load<TUser>();
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception, "GameContext.OnApplicationStart", "Error loading user object data from storage.");
				this.user = new TUser();
			}
		}

		protected T GetRoomManager<T>() where T : class
		{
			if (this.user != null)
			{
				// Null both when there is no user and when the room manager is not of type T.
				return this.user.currentRoomManager as T;
			}
			return null;
		}

		/// <summary>
		/// Reset this instance.
		/// </summary>
		public override void Reset()
		{
			base.Reset();

			if (this.user != null)
			{
				// Only the user is reset here; the game object keeps its state.
				this.user.Reset();
			}
		}

		private void GameReceived(TGame game)
		{
			// The received game is merged into the existing instance, and storage is written only
			// when Update reports a change.
			if (this.game.Update(game))
			{
				this.game.Save();
			}

			try
			{
				ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
				{
					OnGameReceived();
				});
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception, "GameContextBase.OnGameReceived");
			}
		}

		private void GameReceivedError(TGame game)
		{
			try
			{
				ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() =>
				{
					OnGameReceivedError();
				});
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception, "GameContextBase.OnGameReceived");
			}
		}

		private void OnDisconnected()
		{
			// The disconnect hook gets a null connection setup and the current user; the user's
			// Update(null, null) call follows the dispatch.
			ApplicationManager.Get<ApplicationFramework>().Dispatcher.MainThreadExecute(() => 
			{
				OnUserDisconnected(null, this.user);
			});

			this.user.Update(null, null);
		}

		private void RegisterEvents()
		{
			// Each number binds an event type to its handler. Most go to the event consumer, trace
			// and CDN changes are handled in this class, and room messages (60) are forwarded to
			// eventDataConsumer.
			RegisterEvent<SessionReleasedEventData>(1, this.eventConsumer.SessionReleasedInternal);
			RegisterEvent<MessageEventData>(2, this.eventConsumer.MessageInternal);
			RegisterEvent<EventData>(3, this.eventConsumer.DataInternal);
			RegisterEvent<CustomEventData>(5, this.eventConsumer.CustomInternal);

			RegisterEvent<ApplicationModifiedEventData>(6, this.eventConsumer.ApplicationModifiedInternal);
			RegisterEvent<GameModifiedEventData>(7, this.eventConsumer.GameModifiedInternal);
			RegisterEvent<StringsModifiedEventData>(8, this.eventConsumer.GameStringsModifiedInternal);
			RegisterEvent<TraceModifiedEventData>(9, OnTraceModified);
			RegisterEvent<CdnModifiedEventData>(10, OnCdnModified);
			RegisterEvent<PaymentEventData>(26, this.eventConsumer.PaymentInternal);
			RegisterEvent<UserStateChangeEventData>(20, this.eventConsumer.UserStateChangeInternal);
			RegisterEvent<FriendsChangedEventData>(22, this.eventConsumer.FriendsChangedInternal);
			RegisterEvent<ChatMessagesEventData>(40, this.eventConsumer.ChatMessagesInternal);

			RegisterEvent<RoomMessage>(60, (time, message) => { this.eventDataConsumer.IncomingEvent(time, message); });
			RegisterEvent<UserChangeEventData<TUser>>(70, this.eventConsumer.UserChangeInternal);
			RegisterEvent<UserProductsEventData<UserProduct>>(71, this.eventConsumer.UserProductsInternal);
			RegisterEvent<ClaimBonusEventData>(80, this.eventConsumer.ClaimBonusInternal);
			RegisterEvent<UserNotificationEventData>(85, this.eventConsumer.NotificationInternal);

			// A failing override is logged instead of thrown, so the constructor still completes.
			try
			{
				OnRegisterEvents();
			}
			catch (Exception exception)
			{
				Logger.WriteError(exception, "GameContext.OnRegisterEvents", "Error performing events registration!");
			}
		}

		private void UnregistredDataEventInternal(DateTime dateTime, ISerializable unknown, short type)
		{
			Logger.WriteWarning("GameContext.UnregistredDataEvent", "Unregistred data (room) event of type " + type + " received! EventData: " + (unknown != null ? unknown.ToString() : "null"));

			// The event is only logged when no room manager is active; otherwise the manager also
			// receives it.
			if (this.user.currentRoomManager != null)
			{
				user.currentRoomManager.OnUnregisteredEvent(dateTime, unknown, type);
			}
		}

		protected virtual void OnRegisterEvents()
		{
		}

		private void OnCdnModified(DateTime dateTime, CdnModifiedEventData eventData)
		{
			// Applies the new CDN descriptor to the game object.
			game.Update(eventData.Descriptor);
		}

		private partial class PerformConnectArgs
		{
			/// <summary>
			/// Callback shapes matching GameReceived, GameReceivedError, UserConnected and
			/// UserConnectError on the outer context.
			/// </summary>
			internal delegate void GameReceivedDlg(TGame gameArgs);
			internal delegate void UserConnectedDlg(ConnectionStatus connectionStatus, CompletionArgs<ConnectResult<TUser>> userArgs, ConnectionSetup connectionSetup);

			private ConnectionStatus connectionStatus;
			private ConnectionSetup connectionSetup;
			private CompletionArgs<ConnectResult<TUser>> connectResult;
			private bool connectSuccess;
			private string sessionID;
			private long guestID;

			private GameReceivedDlg gameReceived;
			private GameReceivedDlg gameReceivedError;
			private UserConnectedDlg userConnected;
			private UserConnectedDlg userConnectError;

			internal PerformConnectArgs(ConnectionSetup connectionSetup, string sessionID, long guestID, ConnectionStatus connectionStatus)
			{
				this.connectionSetup = connectionSetup;
				this.sessionID = sessionID;
				// The session ID is also written onto the connection setup, so the setup carries
				// the same session as these arguments.
				this.connectionSetup.sessionID = sessionID;
				this.guestID = guestID;
				this.connectionStatus = connectionStatus;
				this.connectResult = null;
			}

			private bool IsOnline
			{
				get
				{
					return this.connectionStatus == ConnectionStatus.Online;
				}
			}

			internal PerformConnectArgs Init(GameReceivedDlg gameReceived, GameReceivedDlg gameReceivedError, UserConnectedDlg userConnected, UserConnectedDlg userConnectError)
			{
				this.gameReceived = gameReceived;
				this.gameReceivedError = gameReceivedError;
				this.userConnected = userConnected;
				this.userConnectError = userConnectError;

				// A guest ID is requested only when online and none is stored yet. The callback
				// writes it both to this object and to preferences, so a later Connect builds its
				// settings with it.
				if (IsOnline && this.guestID == 0)
				{
					using (IApplicationService serviceInstance = ServiceProvider.Get<IApplicationService>())
					{
						try
						{
							serviceInstance.SetExecutionMode(true);

							ConnectSettingsContext settings = new ConnectSettingsContext();
							GameContextSetup setup = InstanceProvider.TryGet<GameContextSetup>();
							if (setup != null)
							{
								settings.Domain = setup.UserDomain;
								settings.ClientVersion = setup.ClientVersion;
								settings.Language = setup.Language;
								settings.SettingKey = setup.GameSettingsKey;
								settings.Props = new CustomTable() { { "sourceID", setup.SourceID } };
							}

							serviceInstance.NextGuestID(settings, delegate(CompletionArgs<Integer64> args)
							{
								if (!args.HasError)
								{
									this.guestID = PreferencesBase.GuestID = args.Result.Value;
								}
							});
						}
						catch (Exception exception)
						{
							Logger.WriteError(exception, "GameContext.PerformConnectArgs.Init");
						}
					}
				}

				if (StringUtil.IsNotNullOrEmpty(this.sessionID))
				{
					// A stored session is kept only with a usable identifier. A PowerGuest
					// identifier needs both NetworkID and Token; for example, a PowerGuest with an
					// empty Token clears sessionID, so the connect starts a fresh session.
					bool invalidIdentifier = this.connectionSetup == null
						|| this.connectionSetup.networkIdentifier == null
						|| (this.connectionSetup.networkIdentifier.Network == NetworkType.PowerGuest
							&& (StringUtil.IsNullOrEmpty(this.connectionSetup.networkIdentifier.NetworkID) || StringUtil.IsNullOrEmpty(this.connectionSetup.networkIdentifier.Token)));

					if (invalidIdentifier)
					{
						this.sessionID = null;
					}
				}

				return this;
			}

			private void UpdateConnectionSetup()
			{
				// Only online, non-PowerGuest identifiers are offered to the social networking
				// manager for updating.
				if (IsOnline && this.connectionSetup.NetworkIdentifier.Network != NetworkType.PowerGuest)
				{
					this.connectionSetup = UpdateConnectionSetup(this.connectionSetup);
				}
			}

			private void PerformConnect()
			{
				// Nothing is saved when offline or when Connect reports failure.
				if (!IsOnline || !Connect())
				{
					return;
				}

				NetworkIdentifier receivedNid = this.connectResult.Result.Nid;
				if (receivedNid != null)
				{
					// When bit 1 of Flags is clear, the server-sent identifier replaces the
					// setup's identifier and is marked for saving. When it is set, the identifier
					// is stored only as the PowerGuest identifier.
					if (((byte)this.connectionSetup.Flags & 1) == 0)
					{
						this.connectionSetup.Save = true;
						this.connectionSetup.networkIdentifier = receivedNid;
					}
					else
					{
						PreferencesBase.NidPowerguest = receivedNid;
					}
				}

				// Persisting happens whenever Save is set, including when it was already set on
				// the incoming setup.
				if (this.connectionSetup.Save)
				{
					PreferencesBase.Nid = this.connectionSetup.NetworkIdentifier;
				}
			}

			private void GetGame()
			{
				// Starts from the context's current game so that its entity versions can be sent
				// to the server.
				TGame game = ContextContainer.GetGameContext<GameContext<TUser, TGame, TEventConsumer, TGameProfile, TProduct, TTrophy>>().game;
				bool gameSuccess = false;

				try
				{
					if (this.connectSuccess)
					{
						using (IApplicationService serviceInstance = ServiceProvider.Get<IApplicationService>())
						{
							serviceInstance.SetExecutionMode(true);

							// The callback replaces the local game with the server result, so on a
							// failed response the error handler may receive null instead of the
							// current game.
							serviceInstance.GetGame<TGame>(game.GetEntityVersions(), delegate(CompletionArgs<TGame> args)
							{
								gameSuccess = !args.HasError && args.Result != null;
								game = args.Result;
							});
						}
					}
				}
				catch (Exception exception)
				{
					Logger.WriteError(exception, "GameContext.PerformConnectArgs.GetGame");
					gameSuccess = false;
				}
				finally
				{
					// Exactly one of the two callbacks runs. A connect that did not succeed
					// reports an error with the current game.
					if (gameSuccess)
					{
						this.gameReceived(game);
					}
					else
					{
						this.gameReceivedError(game);
					}
				}
			}

			private ConnectionSetup UpdateConnectionSetup(ConnectionSetup connectionSetup)
			{
				ISocialNetworkingManager socialNetworkingManager = InstanceProvider.TryGet<ISocialNetworkingManager>();
				if (socialNetworkingManager != null)
				{
					try
					{
						// A null result from the manager falls back to a setup built from the
						// saved PowerGuest identifier; an exception leaves the original setup
						// unchanged.
						connectionSetup = socialNetworkingManager.UpdateConnectionSetup(connectionSetup) ?? ConnectionSetup.Create(PreferencesBase.NidPowerguest);
					}
					catch (Exception exception)
					{
						Logger.WriteError(exception, "GameContext.UpdateConnectionSetup");
					}
				}

				return connectionSetup;
			}

			private bool Connect()
			{
				try
				{
					GameContextSetup setup = InstanceProvider.Get<GameContextSetup>();

					using (IChannelService serviceInstance = ServiceProvider.Get<IChannelService>())
					{
						serviceInstance.SetExecutionMode(true);

						NetworkIdentifier networkIdentifier = this.connectionSetup.NetworkIdentifier;
						// Combines the global game setup with values from this connection; GuestID
						// is the one possibly just fetched in Init.
						ConnectSettingsContext settings = new ConnectSettingsContext()
						{
							GameKey = setup.GameID,
							Language = setup.Language,
							Domain = setup.UserDomain,
							Props = this.connectionSetup.Props,
							Nid = this.connectionSetup.NidPowerguest,
							Flags = this.connectionSetup.Flags,
							SessionID = this.sessionID,
							ClientVersion = setup.ClientVersion,
							Version = ContextContainer.CommunicatorSettings.ProtocolVersion,
							SettingKey = setup.GameSettingsKey,
							GuestID = this.guestID
						};

						// connectResult is set only inside this callback; if the callback has not
						// run when the check below is made, the result stays null and the connect
						// counts as failed.
						serviceInstance.Connect<TUser>(networkIdentifier, settings, delegate(CompletionArgs<ConnectResult<TUser>> args)
						{
							this.connectResult = args;
						});
					}

					// Success needs a non-null result without error and a state that is either
					// absent or has the None status; any other status leaves connectSuccess false.
					this.connectSuccess = this.connectResult != null
						&& !this.connectResult.HasError
						&& this.connectResult.Result != null
						&& (this.connectResult.Result.State == null || this.connectResult.Result.State.Status == ConnectStatusType.None);

					return this.connectSuccess;
				}
				catch (Exception exception)
				{
					Logger.WriteError(exception, "PerformConnectArgs.Connect");
					return false;
				}
			}
		}
	}
}
