/*
 * Shows selectable stages as panels in a pooled scroll list and reports the selected stage.
 * Subclasses fill _stages and _defaultStage in InitStages. OnInit then builds a PanelPool whose
 * panels come from InitStagePanel and are filled by UpdateStagePanel, links it to the ScrollRect
 * and centres the list on the default stage. Scrolling stays off until the pool reaches
 * StagePanelsPoolSize. When snapping ends on a panel, its stage becomes selectedStage, the table
 * and arrows update and OnStageChanged fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Pool;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Game;
using Assets.Scripts.Common.View.Mediators;
using UnityEngine;
using UnityEngine.UI;

public class StageSelectorTabMediator : TabMediator, IPopUpMediator
{
    [SerializeField]
    protected GameObject StageInfoPrefab;
    [SerializeField]
    protected int StagePanelsPoolSize = 3;
    [SerializeField]
    protected int StagePanelsFirstBatchSize = 1;
    [SerializeField]
    protected bool StagePanelsSecondBatchDelayed = true;
    [SerializeField]
    protected float StagePanelsSecondBatchDelay = .7f;

    /// <summary>
    /// InitStages fills this list, and its order sets the panel order and the arrow ends.
    /// </summary>
    protected List<Stage> _stages;
    public short selectedStage;
    protected short _defaultStage;

    protected ScrollRect _scrollRect;
    protected PanelPool<Stage, short> _stagePanelPool;
    protected PanelPoolScrollRectConnection _panelPoolScrollConnection;
    /// <summary>
    /// Maps each stage panel to its sub menu, so CloseSubMenus and ShowInfo can reach every menu.
    /// </summary>
    protected Dictionary<GameObject, GameObject> _panelMenuDictionary;
    protected TableMediator _tableMediator;
    protected GameObject _stagePanelParent;

    protected GameObject _arrowUp;
    protected GameObject _arrowDown;

    public event Action<Stage> OnStageChanged;
    public event Action OnStageChanging;

    protected override void OnInit()
    {
        base.OnInit();

        _stages = new List<Stage>();

        _tableMediator = Pool.UI.GetInstance<TableMediator>();
        _stagePanelParent = GetChildGameObject("StageSelecter");
        var preMatchPopUp = Pool.UI.GetInstance<PreMatchPopUpMediator>();
        _arrowDown = GetChildGameObject(preMatchPopUp.UI, "ImageArrowDown");
        _arrowUp = GetChildGameObject(preMatchPopUp.UI, "ImageArrowUp");

        _scrollRect = UI.GetComponent<ScrollRect>();
        // Scrolling is blocked while the pool is being built and is turned back on when filling
        // ends.
        _scrollRect.vertical = false;

        // This must run before the index lookup and the pool, which both read _stages and
        // _defaultStage. FindIndex gives -1 if the default stage is not in the list.
        InitStages();
        var defaultStageIntex = _stages.FindIndex(stage => stage.ID == _defaultStage);

        _panelMenuDictionary = new Dictionary<GameObject, GameObject>();

        // The pool starts with one panel when the second batch is delayed, and otherwise with the
        // full size, for example 3.
        _stagePanelPool = new PanelPool<Stage, short>(_stages, InitStagePanel, UpdateStagePanel, stage => stage.ID, StagePanelsSecondBatchDelayed ? 1 : StagePanelsPoolSize);
        _panelPoolScrollConnection = new PanelPoolScrollRectConnection(_stagePanelPool, _scrollRect);
        _panelPoolScrollConnection.snappingDone += HandleSnappingDone;

        StartCoroutine(_stagePanelPool.InitPanelPool(
            () =>
            {
                // Either starts the delayed fill up to the full size or, when there is no second
                // batch, enables scrolling at once.
                if (StagePanelsSecondBatchDelayed)
                    StartCoroutine(FillPool(StagePanelsSecondBatchDelay));
                else
                    _scrollRect.vertical = true;
            },
            () =>
            {
                // Forcing the layout makes panel positions current before the list moves to the
                // default stage's panel.
                Canvas.ForceUpdateCanvases();
                _panelPoolScrollConnection.MoveToPanel(_stagePanelPool.EmbraceElement(_defaultStage));
                _tableMediator.ShowTableForStage(_defaultStage);
            },
            defaultStageIntex, StagePanelsFirstBatchSize));

        // Set now, before any snapping, so the arrows and listeners see the default stage.
        selectedStage = _defaultStage;
        UpdateSelectionArrows();

        if (OnStageChanged != null)
            OnStageChanged(Pool.Defs.Stages.GetItemById(selectedStage));
    }

    private IEnumerator FillPool(float secs)
    {
        yield return new WaitForSeconds(secs);
        // Adds one panel per frame and re-centres on the default stage after each, so the view
        // stays put while the pool grows. Scrolling opens once the count equals
        // StagePanelsPoolSize.
        while (_stagePanelPool.PanelCount() != StagePanelsPoolSize)
        {
            _stagePanelPool.IncreasePool(1);
            Canvas.ForceUpdateCanvases();
            _panelPoolScrollConnection.MoveToPanel(_stagePanelPool.EmbraceElement(_defaultStage));
            yield return new WaitForEndOfFrame();
        }
        _scrollRect.vertical = true;
    }

    void UpdateSelectionArrows()
    {
        // With three stages, index 0 hides the up arrow, index 2 hides the down arrow and index 1
        // shows both. An unknown stage gives -1, so both arrows show.
        var stageIndex = _stages.FindIndex(e => e.ID == selectedStage);

        if (_arrowUp != null)
            _arrowUp.SetActive(stageIndex != 0);
        if(_arrowDown != null)
            _arrowDown.SetActive(stageIndex != _stages.Count - 1);
    }

    protected virtual void InitStages()
    {
    }

    protected virtual GameObject InitStagePanel()
    {
        GameObject panel = InstantiateChild(StageInfoPrefab, _stagePanelParent.transform);
        var subMenu = GetChildGameObject(panel, "PanelSubBubbleMenu");
        subMenu.SetActive(false);
        _panelMenuDictionary.Add(panel, subMenu);
        AttachButtonListener(GetChildGameObject(panel, "ButtonInfo"), () => _stagePanelPool.PanelElementAction(panel, ShowInfo));

        return panel;
    }

    protected virtual void UpdateStagePanel(GameObject panel, Stage stage)
    {
    }

    public void SetStageScrollEnable(bool value)
    {
        _scrollRect.vertical = value;
    }
    
    protected void StageSelected(short id, bool force = false)
    {
        // This only scrolls; selectedStage changes later in HandleSnappingDone when the scroll
        // snaps. Passing force re-scrolls to the current stage.
        if (selectedStage != id || force)
        {
            CloseSubMenus();
            _panelPoolScrollConnection.ScrollToPanel(_stagePanelPool.EmbraceElement(id));
            InvokeStateChanging();
        }
    }

    private void HandleStartChoosing()
    {
        CloseSubMenus();
        InvokeStateChanging();
    }
    
    protected void CloseSubMenus()
    {
        foreach (var value in _panelMenuDictionary)
        {
            value.Value.SetActive(false);
        }
    }

    void HandleSnappingDone(GameObject panel)
    {
        var ID = _stagePanelPool.GetPanelId(panel);
        // The table is redrawn only when the stage really changed, while the arrows and
        // OnStageChanged run on every snap.
        if (selectedStage != ID)
        {
            _tableMediator.ShowTableForStage(ID);
        }
        selectedStage = ID;
        UpdateSelectionArrows();

        if (OnStageChanged != null)
            OnStageChanged(Pool.Defs.Stages.GetItemById(selectedStage));
    }

    void OnEnable()
    {
        // These checks cover the object being enabled before OnInit has set these fields.
        if(_tableMediator != null)
            _tableMediator.ShowTableForStage(selectedStage);

        if (Inited)
        {
            UpdateSelectionArrows();
            // Finishes filling if the pool is not yet full, and otherwise just re-enables
            // scrolling.
            if (_stagePanelPool.PanelCount() == StagePanelsPoolSize)
                _scrollRect.vertical = true;
            else
                StartCoroutine(FillPool(StagePanelsSecondBatchDelay));
        }
    }

    void OnDisable()
    {
        CloseSubMenus();
    }

    protected void ShowInfo(short id)
    {
        _stagePanelPool.Iterate((panel, element) =>
        {
            // Toggles the sub menu of the panel showing selectedStage and hides every other sub
            // menu.
            GameObject infoPanel = _panelMenuDictionary[panel];
            if (selectedStage == element.ID)
            {
                infoPanel.SetActive(!infoPanel.activeSelf);
            }
            else
            {
                infoPanel.SetActive(false);
            }
        });
    }

    protected void InvokeStateChanging()
    {
        if (OnStageChanging != null) OnStageChanging();
    }
}

class StageStandardSelectorTabMediator : StageSelectorTabMediator
{
    protected override void InitStages()
    {
        // Keeps the PackagesARS stages in definition order, and the first one becomes the default.
        // If there are none, _defaultStage keeps its earlier value.
        var allStages = Pool.Defs.Stages.GetAllItems();
        var firstSet = false;
        for (int i = 0; i < allStages.Count; i++)
        {
            var stage = allStages[i];
            if(stage.Type == StageType.PackagesARS)
            {
                var ID = stage.ID;
                if (!firstSet)
                {
                    _defaultStage = ID;
                    firstSet = true;
                }
                _stages.Add(stage);
            }
                
        }
    }

    protected override GameObject InitStagePanel()
    {
        GameObject panel = InstantiateChild(StageInfoPrefab, _stagePanelParent.transform);
        var subMenu = GetChildGameObject(panel, "PanelSubBubbleMenu");
        subMenu.SetActive(false);
        _panelMenuDictionary.Add(panel, subMenu);
        // The panel is built as in the base class, with the players text and friends layout hidden
        // as well.
        GetChildGameObject(panel, "TextPlayers").SetActive(false);
        GetChildGameObject(panel, "FriendsLayout").SetActive(false);
        AttachButtonListener(GetChildGameObject(panel, "ButtonInfo"), () => _stagePanelPool.PanelElementAction(panel, ShowInfo));
        return panel;
    }

    protected override void UpdateStagePanel(GameObject panel, Stage stage)
    {
        panel.name = "PanelGameStandard" + stage.ID;
        // Each reward fills one part of the panel by currency type. STRBCK sets the cue logo from
        // its package's star level, CN and PLD set the coins and cash texts, and other types are
        // ignored.
        var rewards = stage.GetRewards(3);
        foreach (var reward in rewards)
        {
            switch (reward.Type)
            {
                case CurrencyType.STRBCK:
                    var cuePackage = Pool.Defs.CuePackages.GetItemById((short)reward.PackageID);
                    var starLevel = cuePackage.StarLevel;
                    Pool.Factory.Cues.SetStageCueRewardLogo(panel, starLevel);
                    break;
                case CurrencyType.CN:
                    GetChildGameObject(panel, "TextCoinsAmount").GetComponent<Text>().text = reward.CurrencyTo.ToString();
                    break;
                case CurrencyType.PLD:
                    GetChildGameObject(panel, "TextCashAmount").GetComponent<Text>().text = reward.CurrencyTo.ToString();
                    break;
                default:
                    break;
            }
        }
        // The sprite comes from a collection whose path ends with the stage key.
        GetChildGameObject(panel, "ImageStage").GetComponent<Image>().sprite = Pool.Assets.GetSpriteFromCollection("Illustrations/TableStages/" + stage.Key, stage.Key);
    }
}
