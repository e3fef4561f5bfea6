/*
 * Runs the after-match screen. On entry it builds a top bar with its buttons disabled, opens the
 * after-match pop-up, copies that pop-up's rematch bet target and reports its transition in as
 * finished at once. SetState first clears any loading or cue-repair pop-up, then opens the one
 * that fits the new state and passes the state on to the after-match pop-up. When the after-match
 * pop-up closes, the screen removes the top bar and reports its transition out as finished.
 */
using UnityEngine;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState;
using Assets.Scripts.Pool.View.PopUps;
using Assets.Scripts.Pool.View.PopUps.CueRepairAftermatchPopUpMediator;
using Assets.Scripts.Pool.Events.UI;

namespace Assets.Scripts.Pool.View.Screen
{
	class AfterMatchScreen : ControllableCameraViewScreen<AfterMatchCameraController>
	{
		/// <summary>
		/// Copied from the after-match pop-up in In, so it stays at Vector3.zero until the screen
		/// has entered.
		/// </summary>
		public Vector3 RematchBetTarget;

		private AfterMatchPopUpMediator afterMatchPopUp;
		private LoadingScreenPopUpMediator loadingMed;
		private CueRepairAftermatchPopUpMediator cueRepairMed;
		private TopBarMediator topBar;

		public AfterMatchScreen()
		{}

		public override void In()
		{
			base.In();
			
			this.topBar = Pool.UI.CreateUI<TopBarMediator>();
			this.topBar.SetAppearance(TopBarMediator.Appearance.DisabledButtons | TopBarMediator.Appearance.HiddenAttractivity | TopBarMediator.Appearance.HiddenPortrait, false);

			// Registered here and removed in Out, so a quick-offer event opens a not-enough-money
			// pop-up only while the screen is shown.
			Pool.Observer.AddListener<OfferQuickPackageEvent> (HandleOfferQuickPackage);
			
			this.afterMatchPopUp = Pool.UI.CreatePopUp<AfterMatchPopUpMediator>();
			this.RematchBetTarget = this.afterMatchPopUp.RematchBetTarget;
			this.afterMatchPopUp.Closed += this.HandleAfterMatchPopUpClosed;
			
			// In has nothing to animate, so it reports the transition in as finished straight
			// away.
			this.InvokeTransitionInFinished();
		}
		
		public override void Out()
		{
			base.Out();

			Pool.Observer.RemoveListener<OfferQuickPackageEvent> (HandleOfferQuickPackage);
			this.DestroyAdditionalPopUps();
			
			if (this.afterMatchPopUp != null)
			{
				this.afterMatchPopUp.Destroy();
				this.afterMatchPopUp = null;
			}
		}
		
		public void SetState(AfterMatchState newState)
		{
			// Every state change removes both extra pop-ups first, so at most one of them is open
			// at a time. States other than the two listed leave neither open.
			this.DestroyAdditionalPopUps();
			
			switch (newState)
			{
				case AfterMatchState.BuyingInProgress:
					this.loadingMed = Pool.UI.CreatePopUp<LoadingScreenPopUpMediator>();
					
					break;
				case AfterMatchState.RepairingCue:
					this.cueRepairMed = Pool.UI.CreatePopUp<CueRepairAftermatchPopUpMediator>();
					
					break;
			}
			
			if (this.afterMatchPopUp != null)
			{
				this.afterMatchPopUp.HandleStateChange(newState);
			}
		}
		
		private void DestroyAdditionalPopUps()
		{
			if (this.loadingMed != null)
			{
				this.loadingMed.Destroy();
				this.loadingMed = null;
			}
			
			if (this.cueRepairMed != null)
			{
				this.cueRepairMed.Destroy();
				this.cueRepairMed = null;
			}
		}
		
		/// <summary>
		/// The transition out ends when the after-match pop-up closes, not when Out runs.
		/// </summary>
		private void HandleAfterMatchPopUpClosed(System.Type popUpType)
		{
			if (this.topBar != null)
				this.topBar.Destroy ();

			this.InvokeTransitionOutFinished();
		}
		
		private void HandleOfferQuickPackage(OfferQuickPackageEvent e)
		{
			var quickOfferPopUp = Pool.UI.CreatePopUp<NotEnougthMoneyComplexPopUpMediator>();
			quickOfferPopUp.Init(e.MissingMoney);
		}
	}
}
