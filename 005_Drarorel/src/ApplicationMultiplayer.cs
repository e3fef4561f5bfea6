/*
 * Sets up the multiplayer layer of the application framework. During preparation it registers
 * event and notification locators and their consumers, the game context the subclass supplies, and
 * version info. After base preparation it registers a set of named network services, each routed
 * to the communicator settings' current server. Subclasses call the generic helpers to put lobby
 * and room managers into both the instance registry and the context container. Reset with the user
 * flag clears the current user's session id, resume restores the session through the multiplayer
 * game context, and UserConnected moves the status from waiting to connected.
 */
using Drarorel.Serialization;
using Drarorel.Net.Services;


using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Users;
using Drarorel.Diagnostics.Configuration;

using Drarorel.Data.Lobby;
using Drarorel.Rooms;
using Drarorel.Multiplayer.Bonus.Services;
using Drarorel.Multiplayer.Channels.Services;
using Drarorel.Multiplayer.Lobbies.Events;
using Drarorel.Multiplayer.Lobbies.Services;
using Drarorel.Multiplayer.Payments.Services;
using Drarorel.Multiplayer.Products.Services;
using Drarorel.Multiplayer.Rooms;
using Drarorel.Multiplayer.Rooms.Services;
using Drarorel.Multiplayer.Rooms.Runtime;
using Drarorel.Multiplayer.Users.Services;
using Drarorel.Tracing.Services;
using Drarorel.Multiplayer.Lobbies;

namespace Drarorel
{
    /// <summary>
    /// Abstract base: a concrete application must implement CreateGameContext and may call the
    /// lobby and room helpers to add its own managers.
    /// </summary>
    public abstract class ApplicationMultiplayer : ApplicationFramework
    {
        /// <summary>
        /// Override this method to return the game context
        /// </summary>
        /// <returns>The game context</returns>
        protected abstract IGameContext CreateGameContext();

        protected ApplicationMultiplayer()
            : base()
        {
        }

        protected override void OnPrepare(Runtime.ApplicationContext context)
        {
            // The same locator instance is registered in the container and handed to the consumer
            // below, so both see one shared locator.
            EventDataLocator eventLocator = new EventDataLocator();
            Runtime.ContainerProvider.Register<IEventDataLocator>(eventLocator);

            NotificationEventDataLocator nlocator = new NotificationEventDataLocator();
            Runtime.ContainerProvider.Register<INotificationEventDataLocator>(nlocator);

            // The factory is registered, its instance is fetched at once, and the result of the
            // IContext cast is added to the context container.
            ContextContainer.Register(context.RegisterInstance(() =>
                {
                    return new Drarorel.Runtime.Events.EventDataConsumer(eventLocator);
                }
            ).GetInstance() as Drarorel.Context.IContext);

            ContextContainer.Register(context.RegisterInstance(() =>
            {
                return new Drarorel.Runtime.Events.NotificationEventDataConsumer(nlocator);
            }
            ).GetInstance() as Drarorel.Context.IContext);

            // The subclass's CreateGameContext runs as the factory here, so the game context
            // exists in the container before base preparation and before any helper reads
            // ContextContainer.GameContext.
            ContextContainer.Register(context.RegisterInstance(CreateGameContext).GetInstance() as Drarorel.Context.IContext);
            context.RegisterInstance<IVersionInfo, VersionInfo>();
            // The version passed on comes from the protocol version of the communication
            // configuration section.
            VersionInfo.SetVersion(CommunicationSection.Instance.ProtocolVersion);

            // Base preparation runs after the contexts and version are registered and before the
            // services below.
            base.OnPrepare(context);

            // Each service is registered under a name, with a selector that picks the server and a
            // factory that builds the concrete instance; every registration below follows this
            // pattern.
            context.RegisterService<IApplicationService>
                ("Application")
                .Selector
                ((Runtime.Services.IService service) =>
                {
                    // The selector ignores its service argument and reads CurrentServer when it is
                    // invoked, not when it is registered, so a later change of server is seen on
                    // the next selection.
                    return ContextContainer.CommunicatorSettings.CurrentServer;
                })
                .InstanceOf<ApplicationService>(() => 
                    {
                        return new ApplicationService();
                    }
                );

            context.RegisterService<IChannelService>
                ("Channel")
                .Selector
                ((Runtime.Services.IService service) =>
                    {
                        return ContextContainer.CommunicatorSettings.CurrentServer;
                    }
                )
                .InstanceOf<ChannelService>(() => 
                    {
                        return new ChannelService();
                    }
                );
            
            context.RegisterService<IUserService>
                ("User")
                .Selector
                ((Runtime.Services.IService service) =>
                    {
                        return ContextContainer.CommunicatorSettings.CurrentServer;
                    }
                )
                .InstanceOf<Multiplayer.Net.Services.UserService>(() =>
                    {
                        return new Multiplayer.Net.Services.UserService();
                    }
                );

            context.RegisterService<IProductService>
                ("Product")
                .Selector
                ((Runtime.Services.IService service) =>
                    {
                        return ContextContainer.CommunicatorSettings.CurrentServer;
                    }
                )
                .InstanceOf<ProductService>(() =>
                    {
                        return new ProductService();
                    }
                );

            context.RegisterService<IProductStoreService>
                ("ProductStore")
                .Selector
                ((Runtime.Services.IService service) =>
                {
                    return ContextContainer.CommunicatorSettings.CurrentServer;
                }
                )
                .InstanceOf<ProductStoreService>(() =>
                {
                    return new ProductStoreService();
                }
                );

            context.RegisterService<IBonusService>
                ("Bonus")
                .Selector
                ((Runtime.Services.IService service) =>
                    {
                        return ContextContainer.CommunicatorSettings.CurrentServer;
                    }
                )
                .InstanceOf<BonusService>(() =>
                    {
                        return new BonusService();
                    }
                );

            context.RegisterService<ITraceService>
                ("Trace")
                .Selector
                ((Runtime.Services.IService service) =>
                {
                    return ContextContainer.CommunicatorSettings.CurrentServer;
                }
                )
                .InstanceOf<TraceService>(() =>
                    {
                        return new TraceService();
                    }
                );

            context.RegisterService<ILobbyService>
                ("Lobby")
                .Selector
                ((Runtime.Services.IService service) =>
                    {
                        return ContextContainer.CommunicatorSettings.CurrentServer;
                    }
                )
                .InstanceOf<LobbyService>(() =>
                    {
                        return new LobbyService();
                    }
                );

            context.RegisterService<IRoomService>
                ("Room")
                .Selector
                ((Runtime.Services.IService service) =>
                    {
                        return ContextContainer.CommunicatorSettings.CurrentServer;
                    }
                )
                .InstanceOf<RoomService>(() =>
                    {
                        return new RoomService();
                    }
                );
        }
        /// <summary>
        /// Dispatched when the application is active and the user is connected in the server. 
        /// </summary>
        internal override void Started()
        {
            base.Started();
        }

        protected override Net.ICommunicatorSettings CreateCommunicatorSettings()
        {
            // Communicator settings come from the settings class's own Create factory.
            return Net.CommunicatorSettings.Create();
        }

        protected override void OnReset(Runtime.ResetFlags flags)
        {
            // This is a bitwise test, so RESET_USER is matched even when combined with other
            // flags; other flags get no handling in this method.
            if ((flags & Runtime.ResetFlags.RESET_USER) == Runtime.ResetFlags.RESET_USER)
            {
                // If the multiplayer game context has no user of type UserModel, this yields null
                // and nothing is cleared.
                var user = ContextContainer.GetGameContext<IGameContextMultiplayer>().GetUser<UserModel>();
                if(user != null)
                {
                    user.SessionID = null;
                }
            }
        }

        /// <summary>
        /// Uses the default LobbyManager implementation, registered under the ILobbyManagerX
        /// interface for the given state and event types.
        /// </summary>
        protected void RegisterLobbyManager<TLobbyState, TLobbyEventData>(Runtime.ApplicationContext context) 
            where TLobbyState : LobbyStateModel, new()
            where TLobbyEventData : LobbyEventData, new()
        {
            ILobbyManagerX<TLobbyState, TLobbyEventData> lobbyManager = context.RegisterInstance<ILobbyManagerX<TLobbyState, TLobbyEventData>, LobbyManager<TLobbyState, TLobbyEventData>>().GetInstance() as ILobbyManagerX<TLobbyState, TLobbyEventData>;

            // Every TLobbyEventData event the game context raises is forwarded to this manager's
            // OnEvent; the time argument is discarded. The lambda captures the instance fetched
            // above.
            ContextContainer.GameContext.RegisterEvent<TLobbyEventData>(50, (time, data) => 
                {
                    lobbyManager.OnEvent(data);
                }
            );

            // The manager is also added to the context container, so it can be reached from there
            // as well as from the registry.
            ContextContainer.Register(lobbyManager);
        }

        /// <summary>
        /// Same as the previous overload, but the caller chooses the manager type, which must
        /// implement ILobbyManagerX and have a parameterless constructor.
        /// </summary>
        protected void RegisterLobbyManager<TLobbyState, TLobbyEventData, TLobbyManager>(Runtime.ApplicationContext context) 
            where TLobbyState : LobbyStateModel, new()
            where TLobbyEventData : LobbyEventData, new()
            where TLobbyManager : class, ILobbyManagerX<TLobbyState, TLobbyEventData>, new()
        {
            // Registered under the interface key but cast back to TLobbyManager, so the event
            // lambda below calls the caller's own type.
            TLobbyManager lobbyManager = context.RegisterInstance<ILobbyManagerX<TLobbyState, TLobbyEventData>, TLobbyManager>().GetInstance() as TLobbyManager;

            ContextContainer.GameContext.RegisterEvent<TLobbyEventData>(50, (time, data) => 
            {
                lobbyManager.OnEvent(data);
            }
            );

            ContextContainer.Register(lobbyManager);
        }

        protected void RegisterRoomManager<TRoomUser, TOnlineRoom, TOnlineRoomManager, TOfflineRoom, TOfflineRoomManager>(Runtime.ApplicationContext context) 
            where TRoomUser : UserModel, new()
            where TOnlineRoom : RoomModelT<TRoomUser>, new()
            where TOnlineRoomManager : RoomManagerBase<TOnlineRoom, TRoomUser>, new()
            where TOfflineRoom : RoomModelT<TRoomUser>, new()
            where TOfflineRoomManager : RoomManagerBase<TOfflineRoom, TRoomUser>, new()
        {
            // The online manager is keyed by RoomManagerBase closed over the online room and user
            // types.
            TOnlineRoomManager manager = context.RegisterInstance<RoomManagerBase<TOnlineRoom, TRoomUser>, TOnlineRoomManager>().GetInstance() as TOnlineRoomManager;

            ContextContainer.Register(manager);

            // If both room types are the same, the offline key would be the same closed
            // RoomManagerBase type, so no second registration is made. For example,
            // RegisterRoomManager<U, R, MA, R, MB> registers only MA, and MB is never created.
            if (typeof(TOnlineRoom) == typeof(TOfflineRoom))
            {
                return;
            }

            // Reached only for distinct room types, so the offline manager gets its own key,
            // RoomManagerBase of the offline room type.
            TOfflineRoomManager roomManager = context.RegisterInstance<RoomManagerBase<TOfflineRoom, TRoomUser>, TOfflineRoomManager>().GetInstance() as TOfflineRoomManager;

            ContextContainer.Register(roomManager);
        }

        /// <summary>
        /// Single-room-type variant, for when online and offline rooms need no separate managers.
        /// </summary>
        protected void RegisterRoomManager<TRoomUser, TRoom, TRoomManager>(Runtime.ApplicationContext context) 
            where TRoomUser : UserModel, new()
            where TRoom : RoomModelT<TRoomUser>, new()
            where TRoomManager : RoomManagerBase<TRoom, TRoomUser>, new()
        {
            TRoomManager manager = context.RegisterInstance<RoomManagerBase<TRoom, TRoomUser>, TRoomManager>().GetInstance() as  TRoomManager;

            ContextContainer.Register(manager);
        }


        protected override bool TryRestoreSessionOnResume()
        {
            // The cast throws InvalidCastException if the game context from CreateGameContext does
            // not implement IGameContextMultiplayer; otherwise RestoreSession's result decides
            // whether the resume restored the session.
            return ((IGameContextMultiplayer)ContextContainer.GameContext).RestoreSession();
        }

        internal void UserConnected()
        {
            // The status changes only from WAIT_TO_CONNECT_USER, so a call in any other status,
            // including a second call after connecting, leaves it unchanged.
            if (Core.ApplicationFrameworkCore.applicationStatus == Runtime.ApplicationStatus.WAIT_TO_CONNECT_USER)
            {
                // change status WAIT_TO_CONNECT_USER ==> CONNECTED_USER
                Core.ApplicationFrameworkCore.ChangeApplicationStatus(Runtime.ApplicationStatus.CONNECTED_USER);
            }
        }
    }
}
