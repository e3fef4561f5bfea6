/*
 * Opening tutorial screen. In keeps the device awake, sets the target frame rate to 60 and waits
 * for the camera to finish moving. Only then does it create a trigger manager with a single
 * ClickTrigger and show the introduction popup. Out destroys both.
 */
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Pool.View.PopUps.IntroductionDialogPopUp;
using UnityEngine;

namespace Assets.Scripts.Pool.View.Screen
{
    public class TutorialStartScreen : ControllableCameraViewScreen<TutorialCameraController>
    {
        #region Dependencies

        private TriggerManager triggerManager;
        private IntroductionDialogPopUpMediator introDialog;

        #endregion

        #region AppFsmViewScreen overrides

        public override void In()
        {
            base.In();

            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

            Application.targetFrameRate = 60;
            cameraController.OnCameraMovementFinished += HandleOnCameraMovementFinished;
        }

        public override void Out()
        {
            base.Out();

            if (introDialog != null)
            {
                introDialog.Destroy();
            }

            UnityEngine.Object.Destroy(triggerManager);
        }

        #endregion

        private void HandleOnCameraMovementFinished()
        {
            // Created here rather than in In, so scene clicks and the intro dialog appear only
            // once the camera has stopped.
            triggerManager = TriggerHelper.CreateManager(new[] { typeof (ClickTrigger) });
            introDialog = Pool.UI.CreatePopUp<IntroductionDialogPopUpMediator>();
        }
    }
}
