/*
 * Bootstraps the test playback sandbox from a scene object's Start by building the controller,
 * model and service locators and then entering TestLoadingStateCtrl. The Fsm takes the router in
 * its constructor, and the router is initialised with that Fsm afterwards, so both objects must
 * exist before the Init call.
 */
using Assets.Scripts.Pool.Controller;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.ServerEventRouter;
using Assets.Scripts.Sandbox.TestPlayback;
using UnityEngine;

namespace Assets.Scripts.Pool.Sandbox.TestPlayback
{
    class TestPlaybackGameStarter : MonoBehaviour
    {
        private void Start()
        {
            Pool.Controller = new ControllerLocator
            {
                EventRouter = new EventRouter()
            };
            Pool.Controller.Fsm = new Fsm(Pool.Controller.EventRouter);
            Pool.Controller.EventRouter.Init(Pool.Controller.Fsm);
            Pool.Controller.FrameUpdateController = gameObject.AddComponent<FrameUpdateController>();

            Pool.Model = new ModelLocator
            {
                Inv = new Inventory(),
                Physics = new Physics.PhysicsOwner()
            };

            Pool.Service = new ServiceLocator
            {
                Platform = new PlatformService()
            };
            Pool.Service.Platform.Init();

            Pool.Controller.Fsm.SwitchState(new TestLoadingStateCtrl());
        }
    }
}
