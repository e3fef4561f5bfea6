/*
 * Screen base that attaches a TCameraController component to the main camera on In and calls its
 * Init, then disables it on Out. On Destroy it calls the controller's own Destroy, removes the
 * component and clears the field, so subclasses may use cameraController only between In and
 * Destroy.
 */
using Assets.Scripts.Pool.View.Camera;
using UnityEngine;

namespace Assets.Scripts.Pool.View.Screen
{
    public class ControllableCameraViewScreen<TCameraController>: AbstractViewScreen
        where TCameraController: BaseCameraController
    {

        protected TCameraController cameraController;

        public ControllableCameraViewScreen() : base()
        {
        }

        public override void In()
        {
            base.In();
            cameraController = UnityEngine.Camera.main.gameObject.AddComponent<TCameraController>();
            cameraController.Init();
        }

        public override void Destroy()
        {
            base.Destroy();

            cameraController.Destroy();
            UnityEngine.Object.Destroy(cameraController);
            cameraController = null; //do not keep reference, Destroy and reference cant be used at same time
        }

        public override void Out()
        {
            base.Out();
            cameraController.Disable();
        }
    }
}
