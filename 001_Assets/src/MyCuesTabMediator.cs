/*
 * Lists the player's owned cues in a club tab, with panels keyed by UserProductID. The list comes
 * from the inventory, sorted with equipped cues first and then by descending UserProductID. Each
 * panel's activate and repair buttons fire equip and recharge requests. A "get more cues" panel,
 * added after the panel pool is set up, opens the standard cue shop. The listeners do the
 * following: they refresh panels on an active cue change, play the repair animation for the
 * recharging cue, lock both buttons while a transaction is started and rebuild the list when a cue
 * is added. All are removed in DoDestroy.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.View.Cue;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Products;
using System.Linq;
using UnityEngine;

public class MyCuesTabMediator : CuesTabMediator<long>
{
    /// <summary>
    /// This prefab is for the extra panel linking to the cue shop and is instantiated once in
    /// OnInitPanelPoolFinished.
    /// </summary>
    [SerializeField]
    private GameObject
        GetMoreCuesPanelPrefab;

    private GameObject
        getMoreCuesPanel;

    #region Mediator Methods

    protected override void OnInit()
    {
        base.OnInit();
        Pool.Observer.AddListener<ActiveCueChangedEvent>(HandleActiveCueChanged);
        Pool.Observer.AddListener<CueRechargingStartedEvent>(HandleCueRechargingStarted);
        Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        Pool.Observer.AddListener<CueAddedEvent>(HandleCueAdded);
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        Pool.Observer.RemoveListener<ActiveCueChangedEvent>(HandleActiveCueChanged);
        Pool.Observer.RemoveListener<CueRechargingStartedEvent>(HandleCueRechargingStarted);
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        Pool.Observer.RemoveListener<CueAddedEvent>(HandleCueAdded);
    }

    #endregion

    #region Event handlers

    private void HandleActiveCueChanged(ActiveCueChangedEvent e)
    {
        // The cue list is not re-sorted here; only HandleCueAdded and Reset rebuild it with the
        // comparator.
        cuePanelPool.OnElementsChange();
    }

    private void HandleCueRechargingStarted(CueRechargingStartedEvent e)
    {
        cuePanelPool.Iterate((panel, cue) =>
        {
            // The match is on UserProductID, so only the panel of the owned cue being recharged
            // plays the animation.
            if (cue.UserProductID == e.CueId)
            {
                CuePanelView cpv = panel.GetComponent<CuePanelView>();
                cpv.RepairAnimator.SetTrigger("Repair");
            }
        });
    }

    private void HandleTransactionStateChange(TransactionStateChangeEvent e)
    {
        // Both buttons stay disabled only while the state is Started, and every panel is redrawn
        // on each state change.
        bool disableButtons = e.state == TransactionStateChangeEvent.State.Started;

        cuePanelPool.Iterate((panel, cue) =>
        {
            GetChildGameObject(panel, "ButtonActivate").GetComponent<UnityEngine.UI.Button>().interactable = !disableButtons;
            GetChildGameObject(panel, "ButtonRepair").GetComponent<UnityEngine.UI.Button>().interactable = !disableButtons;

            this.UpdateCuePanel(panel, cue);
        });
    }

    private void HandleCueAdded(CueAddedEvent e)
    {
        // The list is rebuilt and re-sorted so the new cue gets a panel in its sorted place.
        cues = UpdatedCueList();
        cuePanelPool.SetElements(cues);
    }

    #endregion

    #region UI handlers

    private void HandleRechargePressed(GameObject panel)
    {
        HandlePanelClick(panel, null);

        long clickedId = cuePanelPool.GetPanelId(panel);

        GameObject button = GetChildGameObject(panel, "ButtonRepair");
        // If the panel has no ButtonRepair child, the position falls back to Vector3.zero and the
        // event still fires.
        Vector3 position = button != null ? button.transform.position : Vector3.zero;

        // Pool ids here are UserProductIDs, so the cue is looked up in the inventory and not in
        // the definitions.
        var cue = Pool.Model.Inv.GetCue(clickedId);
        Pool.Observer.FireEvent(new Assets.Scripts.Pool.Events.UI.CueRechargeButtonPressedEvent(cue, position));
    }

    private void HandleGetMoreCuesPressed()
    {
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(Assets.Scripts.Pool.Controller.AppFsm.ClubState.ClubMenuState.StandardCuesShop));
    }

    private void HandleActivatePressed(GameObject panel)
    {
        HandlePanelClick(panel, null);

        long clickedId = cuePanelPool.GetPanelId(panel);
        Pool.Observer.FireEvent(new Assets.Scripts.Pool.Events.UI.CueEquipButtonPressedEvent(clickedId));
    }

    #endregion

    protected override void UpdateCuePanel(GameObject panel, Cue c)
    {
        panel.GetComponent<CuePanelView>()
            .SetCue(c, CuePanelView.CuePanelType.MyCues);
    }

    protected override void OnInitPanelPoolFinished()
    {
        getMoreCuesPanel = InstantiateChild
        (
            GetMoreCuesPanelPrefab,
            panelsParent.transform
        );

        AttachButtonListener(GetChildGameObject(getMoreCuesPanel, "ButtonGetMoreCues"), HandleGetMoreCuesPressed);
    }

    protected override GameObject InitCuePanel()
    {
        GameObject panel = base.InitCuePanel();

        //attach buttons
        AttachButtonListener(GetChildGameObject(panel, "ButtonActivate"), delegate { this.HandleActivatePressed(panel); });
        AttachButtonListener(GetChildGameObject(panel, "ButtonRepair"), delegate { this.HandleRechargePressed(panel); });

        return panel;
    }

    #region CuesTabMediator<long> Implementation 

    #region resets and initialization

    public override void Reset()
    {
        base.Reset();
        // Reset can run before the pool exists, and the list is rebuilt only once the pool is
        // there.
        if (cuePanelPool != null)
        {
            cues = UpdatedCueList();
            cuePanelPool.SetElements(cues);
        }
    }

    /// <summary>
    /// Comparing B's equipped flag with A's puts true before false, so equipped cues come first,
    /// and ties go to the higher UserProductID. For example, unequipped 7 and 9 with equipped 3
    /// sort as 3, 9, 7.
    /// </summary>
    private int OwnedCuesComparator(Cue cueA, Cue cueB)
    {
        int ret = cueB.IsEquipped().CompareTo(cueA.IsEquipped());

        if (ret == 0)
            ret = cueB.UserProductID.CompareTo(cueA.UserProductID);
        else
            return ret;

        return ret;
    }

    protected override System.Collections.Generic.List<Cue> UpdatedCueList()
    {
        // ToList makes a new list, so sorting leaves the inventory's own order unchanged.
        var result = Pool.Model.Inv.GetCues().ToList();

        result.Sort(OwnedCuesComparator);

        return result;
    }

    #endregion

    /// <summary>
    /// Panels are keyed per owned instance, so two copies of one cue model get separate panels.
    /// </summary>
    protected override long CueToId(Cue c)
    {
        return c.UserProductID;
    }

    #endregion
}
