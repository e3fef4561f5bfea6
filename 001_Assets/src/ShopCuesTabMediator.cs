/*
 * Lists the cue definitions the player can buy in one shop tab, with panels keyed by the
 * definition ID. The offered cues are enabled, have a "buy" price and are not owned, and their
 * category must match TabIndex: 0 standard, 1 premium, 3 special. They are sorted unlocked first,
 * then by level, then by buy price. A buy button fires a purchase request with its position and is
 * locked while a transaction is started. A newly added cue rebuilds the list, which drops the cue
 * that was just bought.
 */
using Assets.Scripts.Common.View.Mediators;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.View.Cue;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Products;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShopCuesTabMediator : CuesTabMediator<short>
{
    #region Mediator Methods

    protected override void OnInit()
    {
        // The list is built before base.OnInit runs, whereas the owned-cues tab fills it only in
        // Reset or when a cue is added.
        cues = UpdatedCueList();
        Pool.Observer.AddListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        Pool.Observer.AddListener<CueAddedEvent>(HandleCueAdded);

        base.OnInit();
    }

    protected override void DoDestroy()
    {
        base.DoDestroy();
        Pool.Observer.RemoveListener<TransactionStateChangeEvent>(HandleTransactionStateChange);
        Pool.Observer.RemoveListener<CueAddedEvent>(HandleCueAdded);
    }

    #endregion

    #region Event Handlers
    private void HandleTransactionStateChange(TransactionStateChangeEvent e)
    {
        // Only while the state is Started are the buy buttons disabled, and every panel is redrawn
        // on each state change.
        bool disableButtons = e.state == TransactionStateChangeEvent.State.Started;

        cuePanelPool.Iterate((panel, cue) =>
        {
            GetChildGameObject(panel, "ButtonBuy").GetComponent<UnityEngine.UI.Button>().interactable = !disableButtons;
            this.UpdateCuePanel(panel, cue);
        });
    }

    private void HandleCueAdded(CueAddedEvent e)
    {
        cues = UpdatedCueList();
        cuePanelPool.SetElements(cues);
    }
    #endregion

    #region UI Handlers

    private void HandleBuyButtonClicked(GameObject panel)
    {
        HandlePanelClick(panel, null);
        short clickedId = cuePanelPool.GetPanelId(panel);
        // The panel id is a definition ID, so the cue is taken from the definitions, not the
        // inventory.
        Cue itemRef = Pool.Defs.Cues.GetItemById(clickedId);

        Pool.Observer.FireEvent(new Assets.Scripts.Pool.Events.UI.ProductBuyButtonPressedEvent(itemRef.Name, itemRef, GetChildGameObject(panel, "ButtonBuy").transform.position));
    }
    #endregion

    protected override void UpdateCuePanel(GameObject panel, Cue c)
    {
        panel.GetComponent<CuePanelView>()
            .SetCue(c, CuePanelView.CuePanelType.Shop);
    }

    protected override GameObject InitCuePanel()
    {
        GameObject panel = base.InitCuePanel();

        //attach buttons
        AttachButtonListener(GetChildGameObject(panel, "ButtonBuy"), delegate { this.HandleBuyButtonClicked(panel); });

        return panel;
    }

    protected bool CanOfferCue(Cue c)
    {
        bool canBuyWithBuyPrice = c.GetPrice("buy") != null && c.Enabled;

        // Ownership is checked by definition ID, so owning any copy of a cue hides it from the
        // shop.
        bool notOwnedByPlayer = !Pool.Model.Inv.GetCues().Exists(cue => cue.ID == c.ID);

        bool meetsTabCategoryCriteria = false;
        // No category is mapped to tab index 2, so that tab offers no cues.
        if (TabIndex == 0 && c.Category == CueCategory.Standard) meetsTabCategoryCriteria = true;
        if (TabIndex == 1 && c.Category == CueCategory.Premium) meetsTabCategoryCriteria = true;
        if (TabIndex == 3 && c.Category == CueCategory.Special) meetsTabCategoryCriteria = true;

        return canBuyWithBuyPrice && meetsTabCategoryCriteria && notOwnedByPlayer;
    }

    protected override short CueToId(Cue c)
    {
        return c.ID;
    }

    #region CuesTabMediator<short> Implementation 

    private int ShopCuesComparator(Cue cueA, Cue cueB)
    {
        // Comparing the bools puts unlocked (false) before locked, and within the same lock state
        // lower levels come first, then the buy-price order. For example, an unlocked level 5 cue
        // precedes a locked level 1 cue.
        int ret = cueA.IsLocked().CompareTo(cueB.IsLocked());
        int level = cueA.Level.CompareTo(cueB.Level);
        if (ret == 0)
        {
            return level == 0 ? ProductPriceComparator(cueA, cueB, "buy") : level;
        }
        else
            return ret;
    }

    protected override List<Cue> UpdatedCueList()
    {
        var result = Pool.Defs.Cues.GetAllItems().ToList()
            .FindAll(CanOfferCue);

        result.Sort(ShopCuesComparator);

        return result;
    }

    #endregion

}
