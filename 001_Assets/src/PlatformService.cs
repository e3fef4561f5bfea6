/*
 * Starts the Drarorel platform through the framework initializer and exposes its services. Init
 * creates the friend invite service at once. The message provider and login manager are created
 * only in the OnStarted handler, so their getters return null until the platform has started. When
 * initialization reports failure, a restart request event is dispatched after DelayedActions waits
 * 10.
 */
using System;
using Assets.ClientSDK;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Utils;
using Drarorel.Context;
using Drarorel.Diagnostics;

/// <summary>
/// Wraps the Drarorel platform startup; the provider and login manager exist only after the platform
/// reports it has started.
/// </summary>
public class PlatformService
{
    private DrarorelPlatform platformServiceApp;
    private DrarorelPlatformGameMsgProvider gameMsgProvider;
    private DrarorelPlatformLoginManager loginManager;
    private PlatformRoomMsgStateManager msgStateManager;
    private IFriendInviteService friendInviteService;

    /// <summary>
    /// Looked up from ContextContainer on every access rather than cached.
    /// </summary>
    public DrarorelPlatformContext Context { get { return ContextContainer.GetGameContext<DrarorelPlatformContext>(); } }

    public DrarorelPlatformGameMsgProvider GameMsgProvider { get { return gameMsgProvider; } }

    public DrarorelPlatformLoginManager LoginManager { get { return loginManager; } }

    /// <summary>
    /// Init never assigns this, so it stays null until outside code sets it.
    /// </summary>
    public PlatformRoomMsgStateManager RoomMsgStateManager { get { return msgStateManager; } set { msgStateManager = value; } }

    public IFriendInviteService FriendInviteService
    {
        get
        {
            return friendInviteService;
        }
    }

    public void Init()
    {
        try
        {
            this.friendInviteService = new FriendInviteService();

            var initSuccess = ApplicationBase.InitializeFramework<DrarorelPlatform>(() =>
            {
                platformServiceApp = new DrarorelPlatform();
				platformServiceApp.OnStarted += () =>
				{
					// Runs inside the started handler, so Context is read only after startup.
					gameMsgProvider = new DrarorelPlatformGameMsgProvider(Context);
					loginManager = new DrarorelPlatformLoginManager();
				};

				return platformServiceApp;
            });

            if (!initSuccess)
            {
                DelayedActions.WaitFor(10, () =>
                {
                    Pool.Controller.EventRouter.DispatchEvent(new RestartAppRequestCtrlEvent());
                });
            }

        }
        catch (Exception e)
        {
            // Errors are logged and swallowed, so callers of Init see no exception and the
            // services may stay null.
            Logger.WriteError(e);
        }
    }
}
