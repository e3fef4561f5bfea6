/*
 * Entry-point MonoBehaviour whose Start builds the controller and model layers on the static Pool
 * holder, then sets up services or reconnects. It finishes by entering the loading state.
 */
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Controller.AppFsm;
using Drarorel.Context;
using UnityEngine;
using Assets.Scripts.Pool.Controller.ServerEventRouter;
using Pool = Assets.Scripts.Pool;

/// Entry point of the app.
public class GameStarter : MonoBehaviour
{
    public static bool wasAppRestarted;

    private void Start()
    {
        Debug.Log(Application.persistentDataPath);

        Pool.Pool.Controller = new ControllerLocator();
        // The router and the FSM reference each other. The router is created first and passed to
        // the FSM, then initialised with that FSM.
        Pool.Pool.Controller.EventRouter = new EventRouter();
        Pool.Pool.Controller.Fsm = new Fsm(Pool.Pool.Controller.EventRouter);
        Pool.Pool.Controller.EventRouter.Init(Pool.Pool.Controller.Fsm);
        Pool.Pool.Controller.FrameUpdateController = gameObject.AddComponent<FrameUpdateController>();

		ModelLocator model = new ModelLocator();
		model.Inv = new Inventory();
		model.Physics = new Assets.Scripts.Pool.Physics.PhysicsOwner();
        Pool.Pool.Model = model;
        
        // On a restart, the existing service locator is kept and only the game context reconnects.
        // Otherwise a new service locator and platform service are created and initialised.
        if (wasAppRestarted)
        {
            ContextContainer.GameContext.Connect(null);
        }
        else
        {
            Pool.Pool.Service = new ServiceLocator();
            Pool.Pool.Service.Platform = new PlatformService();

            Pool.Pool.Service.Platform.Init();
        }
        
        Pool.Pool.Defs.Settings.InitValuesFromLocalStore();

        // Runs last, after every locator above has been assigned and the settings have been
        // loaded.
        Pool.Pool.Controller.Fsm.SwitchState(new LoadingAppStateCtrl());
    }
}
