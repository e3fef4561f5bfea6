/*
 * Shows the end-of-tutorial popup with a massive applause sound when the screen enters, and on
 * exit destroys that popup and any open loading popup before firing TutorialEndedEvent. In
 * between, SocialLogin puts up a loading popup and HideLoading removes it; both work through the
 * shared loadingMed field.
 */
using UnityEngine;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Pool.Events.TutorialEnd;


namespace Assets.Scripts.Pool.View.Screen
{
    class TutoralEndScreen: ControllableCameraViewScreen<TutorialEndCameraController>
    {
        private LoadingScreenPopUpMediator loadingMed;
		private TutorialEndPopUpMediator tutMed;

		public override void In()
		{
			base.In();
			tutMed = Pool.UI.CreatePopUp<TutorialEndPopUpMediator>();
            Pool.Sfx.PlaySoundOnCam(SfxType.MatchEnvironment.ApplauseMassive);
		}

        public override void Out()
        {
            base.Out();
            tutMed.Destroy();
            if (loadingMed)
            {
                loadingMed.Destroy();
            }
            Pool.Observer.FireEvent(new TutorialEndedEvent());
        }

        public void SocialLogin()
        {
            loadingMed = Pool.UI.CreatePopUp<LoadingScreenPopUpMediator>();
        }

        public void HideLoading()
        {
            if (loadingMed)
            {
                loadingMed.Destroy();
            }
        }
    }
}
