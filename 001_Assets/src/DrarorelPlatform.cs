/*
 * Ties the platform SDK to the pool game. During preparation it supplies the game context and
 * message box provider, registers the server-channel services, error handlers, lobby manager and
 * room manager, and registers the social plugin with FriendInviteService.InviteEventConsumer as
 * its invitation consumer. Lifecycle callbacks from the SDK (start, connection changes, pause and
 * resume) are forwarded as events to the game's event router or observer. RestartApplication tears
 * down and rebuilds the game's shared managers before reloading the current scene.
 */
using System;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Drarorel;
using Drarorel.Context;
using Drarorel.Context.Game;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Friends;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Gambling;
using Drarorel.Multiplayer.Content;
using Drarorel.Multiplayer.Leaderboards;
using Drarorel.Multiplayer.OfferScreens;
using Drarorel.Multiplayer.Products;
using Drarorel.Net;
using Drarorel.Net.Servers;
using Drarorel.Runtime;
using Drarorel.Runtime.Models;
using Drarorel.Runtime.Services;
using Drarorel.Runtime.StateHandling;
using Drarorel.SDK.Runtime.StateHandling;
using Drarorel.SDK.Runtime.StateHandling.ErrorHandling;
using Drarorel.SDK.UI;
using Assets.DrarorelPlugins;
using Drarorel.Multiplayer.Lobbies;
using Drarorel.Multiplayer.Lobbies.Events;
using Assets.Scripts.Pool.Service.DrarorelPlatform.ErrorHandlers;
using Assets.ClientSDK;


using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;

/// <summary>
/// Platform application behavior used as Facade which connects SDK functionality with the game
/// </summary>
public class DrarorelPlatform : ApplicationBase
{
    public DrarorelPlatform()
    {
    }

    /// <summary>
    /// Raised from OnStart after base startup has run; the null check skips it when nothing has
    /// subscribed.
    /// </summary>
    public event Action OnStarted;

    protected override IGameContext CreateGameContext()
    {
        return new DrarorelPlatformContext();
    }

    protected override IMessageBoxProvider CreateMessageBoxProvider()
    {
        return new Drarorel.SDK.UI.Providers.MessageBoxProvider();
    }

    private bool wasConnected;

    #region Engine methods

    /// <summary>
    /// Clears all resources and restarts the application. Use it on user change to clear previously player related information and operations.
    /// </summary>
    public override void RestartApplication()
    {
        UnityEngine.Debug.Log("---====>>> RESTART APP <<<===---");
        // Marks the coming start as a restart; it is set before any teardown or the scene reload
        // below.
        GameStarter.wasAppRestarted = true;
        Pool.Observer.Reset();
        // The state machine, event router and old UI manager are destroyed or reset before new
        // managers are created, so the old instances run their teardown while still referenced.
        Pool.Controller.Fsm.Destroy();
        Pool.Controller.EventRouter.Reset();
        Pool.UI.Reset();
        Pool.UI = new PoolUIManager();
        Pool.Notifications = new PoolNotifications();
        Pool.Loc = new Localization();
        CommonLocator.Assets = new AssetManager();
        CommonLocator.Observer = new Observer();

        // Reloads the scene that is currently loaded, by its build index, after all Pool managers
        // have been rebuilt; BallUtil is reset after the reload call.
        UnityEngine.Application.LoadLevel(UnityEngine.Application.loadedLevel);
        BallUtil.Reset();

        
        // Forces a full garbage collection so the discarded managers can be reclaimed right away.
        GC.Collect();
    }
    
    
    /// <summary>
    /// Prepares application. Bindes all services. Use the method to regiters all platform services such as RoomManager, Content and etc.
    /// </summary>
    /// <param name="context"></param>
    protected override void OnPrepare(ApplicationContext context)
    {
        base.OnPrepare(context);
        
        // Each of these six services is registered under its given name, with a selector returning
        // Server.Channel and the named concrete class as its implementation.
        context.RegisterService<IGameProductService>("Product")
            .Selector(s => Server.Channel)
            .InstanceOf<GameProductService>();

        context.RegisterService<IGambleService>("Gamble")
            .Selector(s => Server.Channel)
            .InstanceOf<GambleService>();

        context.RegisterService<IGameUserService>("User")
            .Selector(s => Server.Channel)
            .InstanceOf<UserService>();

        context.RegisterService<IContentService>("Content")
            .Selector(s => Server.Channel)
            .InstanceOf<ContentService>();

        context.RegisterService<ILeaderboardService>("Leaderboard")
            .Selector(s => Server.Channel)
            .InstanceOf<LeaderboardService>();

        context.RegisterService<IOfferScreenService>("OfferScreen")
            .Selector(s => Server.Channel)
            .InstanceOf<OfferScreenService>();

        context.RegisterInstance<IUserConnectErrorHandler>(LocatorMode.Singleton, () => new PoolUserConnectErrorHandler());
        // A single mediator is shared: the lambdas capture it, so connectivity errors, startup
        // errors, connectivity state and user state all resolve to the same object, while the
        // user-connect handler is a separate instance.
        var poolErrorHandler = new PoolErrorHandlingMediator();
        context.RegisterInstance<IConnectivityErrorHandler>(LocatorMode.Singleton, () => poolErrorHandler);
        context.RegisterInstance<IApplicationStartupErrorHandler>(LocatorMode.Singleton, () => poolErrorHandler);
        context.RegisterInstance<IConnectivityStateHandler>(LocatorMode.Singleton, () => poolErrorHandler);
        context.RegisterInstance(LocatorMode.Singleton, () => poolErrorHandler as IUserStateHandler);
       
        // Lobby and room managers are registered last, using the game's own lobby state, event
        // data, user, room client and room manager types.
        RegisterLobbyManager<LobbyState, LobbyEventData>(context);
        RegisterRoomManager<PoolGameUser, PlatformRoomClient, PlatformRoomManager>(context);
    }

    /// <summary>
    /// Executed on Application Startup(.Start()) which is basically after all services are prepares. Use the method to propagate started event to Application.
    /// </summary>
    protected override void OnStart()
    {
        base.OnStart();
        if (OnStarted != null)
        {
            OnStarted();
        }
    }

    protected override void OnConnectionStatusChanged(ConnectionStatus oldStatus, ConnectionStatus newStatus)
    {
        base.OnConnectionStatusChanged(oldStatus, newStatus);
        Pool.Controller.EventRouter.DispatchEvent(new ConnectionStatusChangedServerEvent(oldStatus, newStatus));
    }

    protected override void OnRegisterPlugins(Drarorel.Runtime.ApplicationContext context)
    {
        // The social plugin receives FriendInviteService.InviteEventConsumer as its consumer of
        // invitation events, and it is registered before the base plugins.
        context.RegisterPlugin<ISocialPlugin<GameFriend>, SocialPlugin>(new SocialPlugin(Pool.Service.Platform.FriendInviteService.InviteEventConsumer));

        base.OnRegisterPlugins(context);
    }

    // Called when platform os application is paused
    public override void OnPause()
    {
        // Pause goes to Pool.Observer as a state-changed event with the value true, while the
        // resume callbacks below go through the controller's event router.
        Pool.Observer.FireEvent(new ApplicationPauseStateChangedEvent(true));
    }

    // Called when platform os application is resumed
    public override void OnResume()
    {
        Pool.Controller.EventRouter.DispatchEvent(new ResumeStartedCtrlEvent());
    }

    // Called when platform os application is completely resumed and is ready for further actions
    public override void OnResumed(ApplicationResumeArgs args)
    {
        UnityEngine.Debug.Log("<color=aqua>DrarorelPlatform.OnResumed UserSessionChanged: " + args.UserSessionChanged + " UserSessionRestored: " + args.UserSessionRestored + "</color>");
        // A changed session that was not restored requests a full restart; any other resume
        // finishes normally with the suspend duration. Example: UserSessionChanged true with
        // UserSessionRestored true takes the else branch.
        if (args.UserSessionChanged && !args.UserSessionRestored)
        {
            Pool.Controller.EventRouter.DispatchEvent(new RestartAppRequestCtrlEvent()); 
        }
        else
        {
            Pool.Controller.EventRouter.DispatchEvent(new ResumeFinishedCtrlEvent(args.SuspendDuration));
        }
    }

    #endregion
}
