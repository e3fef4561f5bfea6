/*
 * Builds the collectible-cards minigame screen. In creates the top bar, the card UI, the left
 * minigame bar and a new canvas for the card view, hands the card UI to the card view, and
 * subscribes to minigame-payment and quick-offer events. ChangeViewState maps each card state to
 * whether the left bar's buttons are enabled, enables card clicks in the ready state, and opens a
 * loading pop-up while a purchase is in progress. Out destroys every mediator In made and removes
 * both listeners, so In must run before ChangeViewState, ShowCurrencyWon or Out.
 */
using UnityEngine;
using Drarorel.Multiplayer;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Controller.AppFsm.CardState;
using Assets.Scripts.Pool.View.GUIs.LeftBarMinigames;
using Assets.Scripts.Pool.Events.User;

public class CardsScreen : AbstractViewScreen
{
	private CollectibleCardsMinigameMediator cardsView;
	private CardMinigameUIMediator cardsUi;
	private TopBarMediator topBarMed;
	private LeftBarMinigamesMediator leftBarMed;
	private LoadingScreenPopUpMediator loadingMed;

	public override void In()
	{
		
		this.topBarMed = Pool.UI.CreateUI<TopBarMediator>();
		this.topBarMed.SetAppearance(
			TopBarMediator.Appearance.DisabledButtons |
			TopBarMediator.Appearance.HiddenAttractivity |
			TopBarMediator.Appearance.HiddenPortrait, true);


		cardsUi = Pool.UI.CreateUI<CardMinigameUIMediator>();
		this.leftBarMed = Pool.UI.CreateUI<LeftBarMinigamesMediator>();
		cardsView = Pool.UI.ShowNewCanvas<CollectibleCardsMinigameMediator>();
		cardsView.Init(cardsUi);

		Pool.Observer.AddListener<MinigamePaidEvent>(HandleMinigameCashPaid);
		Pool.Observer.AddListener<OfferQuickPackageEvent>(HandleOfferQuickPackage);
	}

	public void ChangeViewState(CardsState newState)
	{
		// Every listed case first removes any loading pop-up, so that pop-up lasts only until the
		// next listed state arrives. A state that isn't listed changes nothing.
		switch (newState)
		{
			case CardsState.Shuffling:
				DestroyMediators();
				leftBarMed.SetButtonsEnabled(true);
				break;
			case CardsState.CardsReady:
				DestroyMediators();
				leftBarMed.SetButtonsEnabled(true);
				// Only this state turns card clicks on.
				cardsView.SetCardsClickable(true);
				break;
			case CardsState.CardChosen:
				DestroyMediators();
				leftBarMed.SetButtonsEnabled(false);
				break;
			case CardsState.ClaimingReward:
				DestroyMediators();
				leftBarMed.SetButtonsEnabled(false);
				break;
			case CardsState.BuyingInProgress:
				DestroyMediators();
				this.loadingMed = Pool.UI.CreatePopUp<LoadingScreenPopUpMediator>();
				break;
		}
	}

	private void DestroyMediators()
	{
		if (loadingMed != null)
		{
			loadingMed.Destroy();
			loadingMed = null;
		}
	}


	/// <summary>
	/// Animates the prize into the top bar over 1.4 seconds, starting from the world origin. The
	/// second delegate fires CurrencyAnimationDoneEvent and the first does nothing.
	/// </summary>
	public void ShowCurrencyWon (Money prize)
	{
		topBarMed.TransferCurrency (prize.Currency, prize.Amount, 1.4f, Vector3.zero, delegate {
		}, delegate {Pool.Observer.FireEvent(new CurrencyAnimationDoneEvent());});
	}

	public override void Out()
	{
		topBarMed.Destroy();
		cardsView.Destroy();
		cardsUi.Destroy();
		leftBarMed.Destroy();
		DestroyMediators();

		Pool.Observer.RemoveListener<MinigamePaidEvent>(HandleMinigameCashPaid);
		Pool.Observer.RemoveListener<OfferQuickPackageEvent>(HandleOfferQuickPackage);
	}
	
	private void HandleMinigameCashPaid(MinigamePaidEvent e)
	{
		// The amount is negated so the top bar shows cash leaving: a payment of 50 is passed as
		// -50.
		topBarMed.TransferCurrency(CurrencyType.Cash, -e.Amount, 1f, null);
	}	
	
	private void HandleOfferQuickPackage(OfferQuickPackageEvent e)
	{
		var quickOfferPopUp = Pool.UI.CreatePopUp<NotEnougthMoneyComplexPopUpMediator>();
		// The pop-up is told how much money is missing, as carried by the event.
		quickOfferPopUp.Init(e.MissingMoney);
	}
}
