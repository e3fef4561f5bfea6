/*
 * Runs the four-card pick minigame. OnInit fills the cards with the first four slot prizes and
 * waits for the shuffle animation before making the cards clickable. A click locks the cards,
 * announces the choice and waits for the winning slot from an event. The chosen card is then
 * refilled with that slot's prize and flipped, and two seconds later the turn is announced. Init
 * must supply the UI mediator before the shuffle ends, because the panel toggles and DoDestroy use
 * it.
 */
using Drarorel.Collections;
using Drarorel.ClientSDK.Core;
using Drarorel.Multiplayer;
using Pool = Assets.Scripts.Pool.Pool;
using Assets.Scripts.Pool.Events.Cards;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Events.WheelOfFortune;
using Drarorel.ClientSDK.Localization;
using Drarorel.Multiplayer.Content;
using Drarorel.Core;
using UnityEngine;
using UnityEngine.UI;
using Drarorel.ClientSDK.Core.Tweener;
using Assets.Scripts.Utils;

public class CollectibleCardsMinigameMediator : BaseMediator
{
    #region Inspector bound fields
    [SerializeField]
    private GameObject ParticlePrefab;
    [SerializeField]
    private float AnimationDurationSec = 4.0f;
    #endregion

    private CardMinigameUIMediator cardGameUI;
    private Collection<Money> slots;
    /// <summary>
    /// Cards in display order; button and card numbers are 1-based, so card n is stored at index n
    /// - 1.
    /// </summary>
    private GameObject[] Cards = new GameObject[4];
    private ResourceParticleMediator particle;
    private LocalizableText textAttractivity;
    private LocalizableText textRate;
    /// <summary>
    /// 1-based number of the picked card, set on click and read when the winning slot arrives.
    /// </summary>
    private int selectedCardIndex;

    public CollectibleCardsMinigameMediator()
    {
    }

    public void Init(CardMinigameUIMediator ui)
    {
        cardGameUI = ui;
    }

    /// <summary>
    /// winSlot indexes slots directly, so the flipped card shows the winning prize whatever it
    /// showed during the shuffle. Example: card 3 with winning slot 0 shows slot 0's prize on
    /// Cards[2].
    /// </summary>
    private void PlayCardAnim(int cardIndex, int winSlot)
    {
        selectedCardIndex = cardIndex;

        InitCard(Cards[cardIndex - 1], slots[winSlot]);

        var anim = this.GetComponentFromChildWithName<Animator>("CardArt", Cards[cardIndex - 1]);
        anim.SetTrigger("Show");
        Pool.Sfx.PlaySoundOnCam(SfxType.FourCardReward.CardTurned);
        // Two seconds are allowed for the flip before the turn is announced.
        WaitFor(2.0f, OnCardAnimComplete);
        GetChildGameObject(cardGameUI.UI, "PanelInfoChooseCard").SetActive(false);

    }

    private void OnCardAnimComplete()
    {
        Pool.Sfx.PlaySoundOnCam(SfxType.MatchEnvironment.ApplauseNormal);
        Pool.Observer.FireEvent(new CardTurnedEvent());
        // The handler only removes itself, so this subscription consumes a single
        // CurrencyAnimationDoneEvent.
        Pool.Observer.AddListener<CurrencyAnimationDoneEvent>(HandleCurrencyAnimationDone);
    }

    protected override void OnInit()
    {
        // The loop below reads slots 0 to 3, so the Collectible1 definition needs at least four
        // slots.
        slots = Pool.Defs.Minigames.GetMinigame(MinigameTypes.Collectible1).Slots();

        // i runs from 1 to 4 to match the child names Card001 to Card004.
        for (int i = 1; i < 5; i++)
        {
            var item = GetChildGameObject("Card00" + i);
            InitCard(item, slots[i - 1]);
            Cards[i - 1] = item;
        }

        WaitFor(AnimationDurationSec, OnShufflingAnimComplete);

        base.OnInit();

        var anim = this.GetComponentFromChildWithName<Animator>("CollectibleCardsAnim");
        anim.SetTrigger("Show");
        Pool.Sfx.PlaySoundOnCam(SfxType.FourCardReward.CardsShuffled);

        AttachButtonListener("BackSideButton1", () => OnCardClicked(1));
        AttachButtonListener("BackSideButton2", () => OnCardClicked(2));
        AttachButtonListener("BackSideButton3", () => OnCardClicked(3));
        AttachButtonListener("BackSideButton4", () => OnCardClicked(4));
    }

    private void OnShufflingAnimComplete()
    {
        SetCardsClickable(true);
        GetChildGameObject(cardGameUI.UI, "PanelInfoChooseCard").SetActive(true);
        Pool.Observer.FireEvent(new CardsShuffledEvent());
    }

    /// <summary>
    /// Cards are locked at once so a second click cannot send another selection while the win slot
    /// is pending.
    /// </summary>
    private void OnCardClicked(int cardIndex)
    {
        selectedCardIndex = cardIndex;
        SetCardsClickable(false);
        // Subscribing before firing means a win slot assigned synchronously by a CardSelectedEvent
        // handler is still caught.
        Pool.Observer.AddListener<MinigameWinSlotAssignedEvent>(HandleWinSlotAssigned);
        Pool.Observer.FireEvent(new CardSelectedEvent(cardIndex));
    }


    private void HandleWinSlotAssigned(MinigameWinSlotAssignedEvent e)
    {
        // One-shot: the listener is removed before use, so later assignments do not flip a card
        // again.
        Pool.Observer.RemoveListener<MinigameWinSlotAssignedEvent>(HandleWinSlotAssigned);
        PlayCardAnim(selectedCardIndex, e.WinningSlot);
    }

    private void HandleCurrencyAnimationDone(CurrencyAnimationDoneEvent e)
    {
        Pool.Observer.RemoveListener<CurrencyAnimationDoneEvent>(HandleCurrencyAnimationDone);
    }

    /// <summary>
    /// Shows the coin or cash face by currency, with the amount in the matching text; any other
    /// currency shows neither face. The collectible face is hidden here in every case.
    /// </summary>
    private void InitCard(GameObject card, Money prize)
    {
        GetChildGameObject(card, "Collectible").SetActive(false);
        GetChildGameObject(card, "Coins").SetActive(prize.Currency == CurrencyType.Coin);
        var textCoins = this.GetComponentFromChildWithName<Text>("TextCoinsAmount", card);
        textCoins.text = prize.Amount.ToString();
        textCoins.enabled = (prize.Currency == CurrencyType.Coin);

        GetChildGameObject(card, "Cash").SetActive(prize.Currency == CurrencyType.HardCurrency);
        var textCash = this.GetComponentFromChildWithName<Text>("TextCashAmount", card);
        textCash.text = prize.Amount.ToString();
        textCash.enabled = (prize.Currency == CurrencyType.HardCurrency);
    }

    /// <summary>
    /// Walks every Button under each card, so it needs Cards filled by OnInit.
    /// </summary>
    public void SetCardsClickable(bool value)
    {
        foreach (var card in Cards)
        {
            foreach (var button in card.GetComponentsInChildren<Button>())
            {
                button.interactable = value;
            }
        }
    }

    protected override void DoDestroy()
    {
        // The UI mediator passed to Init is destroyed together with this one.
        cardGameUI.Destroy();
        base.DoDestroy();
    }

}
