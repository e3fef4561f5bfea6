/*
 * Mediator for the cues pop-up, which hosts cue tabs. Opening it marks all owned cues as seen. A
 * tab switch fires a club-menu event whose state comes from GetMenuStateByShopTab. A purchase in
 * progress disables the back button and tab toggles through TransactionStateChangeEvent. DoDestroy
 * removes that listener, while the back button fires a shared back event.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using UnityEngine.UI;

public class CuesPopUpMediator : TabsMediator
{
    public enum CuesTab
    {
        Standard,
        Premium,
        MyCues,
        National
    }

    private bool buttonsEnabled = true;

    /// <summary>
    /// The enum order matches the tab index, so Standard is 0 and National is 3; the setter goes
    /// through TabIndex rather than the raw field.
    /// </summary>
    public CuesTab CurrentTab
    {
        get
        { 
            return (CuesTab) tabIndex;
        }
        set
        {
            TabIndex = (int) value;
        }
    }

    protected override void OnInit()
    {
        base.OnInit();

        Pool.Model.Owner.MarkAllCuesSeen();
        
        AttachButtonListener("ButtonBack", () => { Pool.Observer.FireEvent(new BackButtonPressedEvent()); });
        // Each tab switch reports a matching club menu state, for example index 2 (MyCues) becomes
        // CuesOwned.
        OnTabSwitched += i => Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(GetMenuStateByShopTab((CuesTab) i)));
        Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
    }

    private void HandleTransactionStateChange(TransactionStateChangeEvent e)
    {
        // Only the Started state disables input; any other state turns the buttons back on.
        buttonsEnabled = e.state != TransactionStateChangeEvent.State.Started;
        SetButtonsInteractable(buttonsEnabled);
    }

    private void SetButtonsInteractable(bool buttonsInteractable)
    {
        // The children are found by name under UI, so renaming them in the prefab breaks this
        // lookup.
        GetChildGameObject(UI, "ButtonBack").GetComponent<Button>().interactable = buttonsInteractable;
        GetChildGameObject(UI, "ButtonStandard").GetComponent<Toggle>().interactable = buttonsInteractable;
        GetChildGameObject(UI, "ButtonPremium").GetComponent<Toggle>().interactable = buttonsInteractable;
        GetChildGameObject(UI, "ButtonActiveCue").GetComponent<Toggle>().interactable = buttonsInteractable;
    }

    /// <summary>
    /// National and Standard both fall through to StandardCuesShop.
    /// </summary>
    public static ClubMenuState GetMenuStateByShopTab(CuesTab tab)
    {
        switch (tab)
        {
            case CuesTab.MyCues:
                return ClubMenuState.CuesOwned;
            case CuesTab.Premium:
                return ClubMenuState.PremiumCuesShop;
            default:
                return ClubMenuState.StandardCuesShop;
        }
    }
}
