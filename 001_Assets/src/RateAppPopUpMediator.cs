/*
 * Rate-the-app pop-up whose three buttons each fire a matching event on the shared observer. The
 * view component supplies the buttons. The "don't ask" button is shown only if the owner has seen
 * this pop-up before.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.UI;
using Drarorel.Multiplayer.Content;
using UnityEngine;
using UnityEngine.UI;

public class RateAppPopUpMediator : BaseMediator {

    /// <summary>
    /// Looks up the view component on UI each time it is read.
    /// </summary>
    public RateAppPopUpView View { get { return UI.GetComponent<RateAppPopUpView>(); } }

    private bool wasShownBefore;
    protected override void OnInit() {
        
        base.OnInit();

        wasShownBefore = Pool.Model.Owner.AlreadySeenRateAppPopUp;

        // On the first showing only "ask later" and "rate" are visible.
        View.DontAskButton.gameObject.SetActive(wasShownBefore);
        AttachButtonListener(View.AskLaterButton.gameObject, OnAskLaterButtonClick);
        AttachButtonListener(View.DontAskButton.gameObject, OnDontAskButtonClick);
        AttachButtonListener(View.RateButton.gameObject, OnRateButtonClick);

    }

    private void OnAskLaterButtonClick() { Pool.Observer.FireEvent(new RateAskLaterButtonPressedEvent()); }
    private void OnDontAskButtonClick() { Pool.Observer.FireEvent(new RateDontAskButtonPressedEvent()); }
    private void OnRateButtonClick() { Pool.Observer.FireEvent(new RateButtonPressedEvent()); }
}
