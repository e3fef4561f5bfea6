/*
 * Shows the player's cues in a scrolling list built from a pool of reusable panels, each with a
 * sub-menu to activate, combine or sell that cue. The PanelPool makes panels through InitCue and
 * rebinds them to cues through UpdateCuePanel, keyed by UserProductID. _panelMenuDictionary links
 * each panel to its menu so a reused panel can get the right menu state back. The open menu is
 * tracked by cue id in _openedMenuCueId, which ShowMenu toggles. Cue removal and combine events
 * make the pool refresh its elements, and the listeners added in OnInit are removed in DoDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common.View.Mediators;
using UnityEngine;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.Commands;
using Assets.Scripts.Pool.Controller.Commands.Platform;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool.Events.User;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;
using UnityEngine.UI;
using Drarorel.Multiplayer.Game;

public class MyCueTabMediator : TabMediator, IPopUpMediator
{
// <set by inspector>
    [SerializeField]
    private GameObject CuePanelPrefab;
    [SerializeField]
    private GameObject GetMoreCuesPanelPrefab;
    [SerializeField]
    private int PanelsBufferCount = 7;
// </set by inspector>
    private PanelPool<Cue, long> _cuePanelPool;
    private PanelPoolScrollRectConnection _panelPoolScrollConnection;
    private Dictionary<GameObject, GameObject> _panelMenuDictionary; //dictionary containing cuepanels as key and menus as values
    private GameObject _panelsParent;
    private GameObject _getMoreCuesPanel;

    /// <summary>
    /// -1 means no menu is open. Otherwise it holds the UserProductID of the cue whose menu is
    /// reshown when its panel is bound again.
    /// </summary>
    private long _openedMenuCueId = -1; //None opened
    /// <summary>
    /// Starts as the owner's active cue and is changed by SetActiveCue. ShowMenu never opens the
    /// menu of this cue.
    /// </summary>
    private long _currentSelectedCue;
    private ConsumeCuePopUpMediator _consumeCue;
    

    protected override void OnInit()
    {
        base.OnInit();

        Pool.Observer.AddListener<CueRemovedEvent>(HandleCueRemoved);
        Pool.Observer.AddListener<CombineCuesCompletedEvent>(HandleCueCombineCompleted);
        
        _currentSelectedCue = Pool.Model.Owner.ActiveCueID;

        InitCues();
    }

    private void HandleCueCombineCompleted(CombineCuesCompletedEvent e)
    {
        _cuePanelPool.OnElementsChange();
    }



    private void HandleCueRemoved(CueRemovedEvent e)
    {
        _cuePanelPool.OnElementsChange();
    }
    
    private void UpdateCuePanel(GameObject panel, Cue c)
    {
        Pool.Factory.Cues.SetCueView(panel,c,CuesMediator.TextureRoration.Horisontal, CuesMediator.ViewScope.All);
        SetActiveCueGfx(panel, c.UserProductID == Pool.Model.Owner.ActiveCueID);
        // Pooled panels are reused for other cues while scrolling, so the menu is shown only for
        // the cue recorded as open and hidden for every other cue.
        _panelMenuDictionary[panel].SetActive(c.UserProductID == _openedMenuCueId);
    }


    private void InitCues()
    {
        _panelsParent = GetChildGameObject("ContentsParent");

        _panelMenuDictionary = new Dictionary<GameObject, GameObject>();

        var cues = Pool.Model.Inv.GetCues();

        // Arguments are the cue list, the factory for new panels, the binder for reused ones, the
        // key that identifies a cue, and the inspector buffer size.
        _cuePanelPool = new PanelPool<Cue, long>(cues, InitCue, UpdateCuePanel, p => p.UserProductID, PanelsBufferCount);
       
        _panelPoolScrollConnection = new PanelPoolScrollRectConnection(_cuePanelPool, UI.GetComponent<ScrollRect>());

        // The get-more-cues panel is created under the same parent, but only after the pool's
        // setup coroutine calls back.
        StartCoroutine(_cuePanelPool.InitPanelPool(() =>
        {
            _getMoreCuesPanel = InstantiateChild(GetMoreCuesPanelPrefab, _panelsParent.transform);
            AttachButtonListener(GetChildGameObject(_getMoreCuesPanel, "ButtonGetMoreCues"), HandleGetMoreCues);
        }));
    }
    
    private GameObject InitCue()
    {
        var panel = InstantiateChild(CuePanelPrefab, _panelsParent.transform);
        panel.SetActive(true);
            
        // Both the activate button and the panel itself only toggle the menu; activating a cue
        // happens from the menu's own button.
        AttachButtonListener(GetChildGameObject(panel, "ButtonActivate"), () => HandlePanelClick(panel)); 
        AttachButtonListener(panel, () => HandlePanelClick(panel)); 

        var menu = GetChildGameObject(panel, "PanelSubBubbleMenu");
        // Must be registered here because UpdateCuePanel, ShowMenu, SetActiveCue and OnDisable all
        // index the dictionary by panel.
        _panelMenuDictionary.Add(panel, menu);
       
        // The cue id is looked up through the pool when a button is clicked, not captured when the
        // panel is made.
        AttachButtonListener(GetChildGameObject(menu, "ButtonActivate"), () => _cuePanelPool.PanelElementAction(panel, id => SetActiveCue(id)));
        AttachButtonListener(GetChildGameObject(menu, "ButtonCombine"), () => _cuePanelPool.PanelElementAction(panel, id => CombineCue(id)));
        AttachButtonListener(GetChildGameObject(menu, "ButtonSell"), () => _cuePanelPool.PanelElementAction(panel, id => SellCue(id)));
        menu.SetActive(false);
        
        return panel;
    }


    private void HandleGetMoreCues()
    {
        var shop = Pool.UI.CreatePopUp<ShopPopUpMediator>();
    }    

    private void HandlePanelClick(GameObject panel)
    {
        _cuePanelPool.PanelElementAction(panel, id => ShowMenu(id));
        _panelPoolScrollConnection.ScrollToPanel(panel);
    }


    private void SellCue(long cueId)
    {
        // While this cue's menu is open, this call closes it before the dialog appears.
        ShowMenu(cueId);
        var cue = Pool.Model.Inv.GetCue(cueId);
        var cueDef = Pool.Defs.Cues.GetItemById(cue.ID);
        var sellCost = cueDef.GetPrice("sell");
        // A sell price in any other currency shows 0 coins in the dialog.
        var creditsReceived = sellCost.Value.Currency == CurrencyType.Credits ? sellCost.Value.Amount : 0;

        var prompt = Pool.UI.CreatePopUp<DialogPopUpMediator>();
        prompt.Header = Pool.Loc.Dialogs.SellCue.Header();
        prompt.Message = Pool.Loc.Dialogs.SellCue.Message();
        prompt.Message2 = Pool.Loc.Dialogs.SellCue.Message2();
        prompt.CoinsAmount = creditsReceived;

        prompt.Buttons = new[]
        {
            new ButtonProperties
            {
                Label = Pool.Loc.ButtonOk,
                CallBack = () =>
                {
                    // The loading screen stays until HandleNotificationQueueEmpty gets the value
                    // 5. DoDestroy also unsubscribes, in case that value never arrives.
                    Pool.UI.CreatePopUp<LoadingScreenPopUpMediator>();
                    Pool.Notifications.OnEmptyQueue += HandleNotificationQueueEmpty;
                    Pool.CmdQueue.Add(new SellCueCmd(cueId));
                }
            },
            new ButtonProperties
            {
                Label = Pool.Loc.ButtonCancel,
                IsDefault = true
            }
        };
        PoolAnalitics.LogGameUiAction("cues", "sell",cueId);
    }

    private void HandleNotificationQueueEmpty(int val)
    {
        if (val == 5)
        {
            Pool.UI.GetInstance<LoadingScreenPopUpMediator>(false).Destroy();
            Pool.Notifications.OnEmptyQueue -= HandleNotificationQueueEmpty;
        }
    }

    private void CombineCue(long cueId)
    {
        _consumeCue = Pool.UI.CreatePopUp<ConsumeCuePopUpMediator>();
        _consumeCue.sourceCueID = cueId;
        PoolAnalitics.LogGameUiAction("cues", "level-up", cueId);
        ShowMenu(cueId);
    }


    private void SetActiveCueGfx(GameObject cuePanel, bool isActiveCue)
    {
        GetChildGameObject(cuePanel,"PanelOverSelected").SetActive(isActiveCue);
        GetChildGameObject(cuePanel, "ButtonActivate").SetActive(!isActiveCue);
    }


    private void SetActiveCue(long cueId)
    {
        _currentSelectedCue = cueId;
        Pool.CmdQueue.Add(new SelectCueCmd(cueId));

        // Closes every menu and moves the selected look to the chosen cue on each panel the pool
        // iterates.
        _cuePanelPool.Iterate((panel, element) =>
        {
            var menu = _panelMenuDictionary[panel];
            
            var combineButton = this.GetComponentFromChildWithName<Button>("ButtonCombine",menu);
            combineButton.interactable = Pool.Model.Owner.ActiveCue.CanUpgrade;

            menu.SetActive(false);
            SetActiveCueGfx(panel, element.UserProductID == cueId);
        });
        PoolAnalitics.LogGameUiAction("cues", "select",cueId);
    }


    /// <summary>
    /// Hides every menu when the tab is disabled; _openedMenuCueId keeps its value.
    /// </summary>
    private void OnDisable()
    {
        foreach (var p in _panelMenuDictionary)
        {
            p.Value.SetActive(false);
        }
    }


    private void ShowMenu(long cueId)
    {
        // Passing the id that is already open resets it to -1.
        _openedMenuCueId = _openedMenuCueId == cueId? -1: cueId;

        _cuePanelPool.Iterate((panel,cue) =>
        {
            var menu = _panelMenuDictionary[panel];
            var isCurrentCue = cue.UserProductID == _currentSelectedCue;
            
            // A menu opens only when it is closed, belongs to the clicked cue, and that cue is not
            // the selected one; every other case closes it. For example, clicking cue 7 opens its
            // menu and closes any other, and clicking 7 again closes it.
            if (!menu.activeSelf && cue.UserProductID == cueId && !isCurrentCue)
            {
                menu.SetActive(true);
                var combineButton = this.GetComponentFromChildWithName<Button>("ButtonCombine",menu);
                combineButton.interactable = Pool.Model.Owner.ActiveCue.CanUpgrade;
                PoolAnalitics.LogGameUiAction("cues", "manage", cueId);
            }
            else
            {
                menu.SetActive(false);
            }
        });
    }

    protected override void DoDestroy()
    {
        _panelPoolScrollConnection.Destroy();
        Pool.Observer.RemoveListener<CueRemovedEvent>(HandleCueRemoved);
        Pool.Observer.RemoveListener<CombineCuesCompletedEvent>(HandleCueCombineCompleted);
        Pool.Notifications.OnEmptyQueue -= HandleNotificationQueueEmpty;
    }
}
