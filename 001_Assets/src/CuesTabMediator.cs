/*
 * Base for cue tabs that list cues in recycled panels. OnInit asks the subclass for the cue list,
 * then builds a PanelPool with the subclass's panel update and id mapping and links it to the
 * tab's ScrollRect. The pool builds its panels in a coroutine, and OnInitPanelPoolFinished runs
 * once that is done. Clicking a panel scrolls to it and can pass its id to a callback. Subclasses
 * can compare a fresh list with the current one through HasCueListChanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Drarorel.Multiplayer.Products;
using UnityEngine.UI;
using Assets.Scripts.Common.View.Mediators;

public abstract class CuesTabMediator<TCueIdentifier> : Assets.Scripts.Common.View.Mediators.TabMediator where TCueIdentifier : struct
{
    [SerializeField] private GameObject CuePanelPrefab;
    [SerializeField] private GameObject EmptySlotsPrefab;
    /// <summary>
    /// Passed to PanelPool as its buffer size; set to 9 unless changed in the inspector.
    /// </summary>
    [SerializeField] private int PanelsBufferCount = 9;

    protected PanelPool<Cue, TCueIdentifier> cuePanelPool;
    protected PanelPoolScrollRectConnection panelPoolScrollConnection;
    protected GameObject panelsParent;
    private long currentSelectedCue;

    protected List<Cue> cues;

    protected override void OnInit()
    {
        base.OnInit();
        // The list has to be filled before InitCues, because the pool is built from it.
        cues = UpdatedCueList();

        InitCues();
    }

    protected override void DoDestroy()
    {
        if (panelPoolScrollConnection != null)
        {
            panelPoolScrollConnection.Destroy();
        }
    }

    private void InitCues()
    {
        panelsParent = GetChildGameObject("ContentsParent");
        cuePanelPool = new PanelPool<Cue, TCueIdentifier>(cues, InitCuePanel, UpdateCuePanel, CueToId, PanelsBufferCount);
        panelPoolScrollConnection = new PanelPoolScrollRectConnection(cuePanelPool,
            UI.GetComponent<ScrollRect>());
        
        // Panels are built over several frames; OnInitPanelPoolFinished runs after they are done.
        StartCoroutine(cuePanelPool.InitPanelPool(OnInitPanelPoolFinished));
    }

	protected abstract List<Cue> UpdatedCueList();

    protected virtual GameObject InitCuePanel()
    {
        var panel = InstantiateChild(CuePanelPrefab, panelsParent.transform);
        panel.SetActive(true);
        // The lambda captures this panel, and with no action given the click only scrolls to it.
        AttachButtonListener(panel, () => { HandlePanelClick(panel); });
        return panel;
    }

    protected abstract void UpdateCuePanel(GameObject panel, Cue c);
    protected abstract TCueIdentifier CueToId(Cue c);
    
    protected virtual void OnInitPanelPoolFinished()
    {
        // With fewer than five cues, for example three, one empty-slot row is added; five or more
        // add none.
        if (cues.Count < 5)
        {
            var row = InstantiateChild(EmptySlotsPrefab, panelsParent.transform);
        }
    }

    public override void Reset()
    {
        base.Reset();
        if (panelPoolScrollConnection != null)
        {
            panelPoolScrollConnection.Reset();
        }
    }

    protected void HandlePanelClick(GameObject panel, System.Action<TCueIdentifier> action = null)
    {
        panelPoolScrollConnection.ScrollToPanel(panel);
        // The pool maps the clicked panel to the id of the cue it is showing.
        var cueId = cuePanelPool.GetPanelId(panel);

        if (action != null)
        {
            action(cueId);
        }
    }
    
    protected bool HasCueListChanged(List<Cue> oldCues, List<Cue> newCues)
    {
        // A null old list always counts as changed, so the first comparison reports a change.
        if (oldCues == null)
        {
            return true;
        }
        if (oldCues.Count != newCues.Count)
        {
            return true;
        }
        // Order matters: the same IDs in a different order still count as a change.
        for (int i = 0; i < newCues.Count; i++)
        {
            if (newCues[i].ID != oldCues[i].ID)
            {
                return true;
            }
        }

        return false;
    }
}
