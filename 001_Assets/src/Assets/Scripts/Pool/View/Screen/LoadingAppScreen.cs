/*
 * Loading screen: In keeps the device awake, caps the frame rate at 15 and creates the loading
 * popup, and Out destroys that popup, so In must run first.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.View.Screen
{
    class LoadingAppScreen : AbstractViewScreen
    {
        private LoadingApplicationScreenPopUpMediator loadingMed;

        public LoadingAppScreen() : base()
        {

        }
        public override void In()
        {
            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 15;
            loadingMed = Pool.UI.CreatePopUp<LoadingApplicationScreenPopUpMediator>();
        }

        public override void Out()
        {
            loadingMed.Destroy();
        }
    }
}
