/*
 * Runs the cue reward case pop-up. OnInit finds the case animator, both buttons and the cue panel,
 * hides the buttons and waits for a CueAddedEvent. The first such event does four things: it
 * stores the new cue, unsubscribes so later cues are ignored, fills the panel and makes the cue
 * active. After 1 the case opens with a sound, and 2 later the buttons appear. One button fires a
 * back event, and the other opens the owned-cues club menu.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.View.Cue;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Products;
using UnityEngine;
using UnityEngine.UI;

public class CueReceivedPopUpMediator : BaseMediator
{
    private Animator
        animator;

    private Button
        ButtonExit,
        ButtonManageCues;

    private Cue
        cue;

    private GameObject
        cuePanel;

    #region Events handling
    public void HandleCueAdded(CueAddedEvent e)
    {
        this.cue = e.NewCue;
        // Unsubscribing here makes the pop-up react only to the first cue added.
        Pool.Observer.RemoveListener<CueAddedEvent>(HandleCueAdded);

        this.UpdateCuePanel();
        // The panel is updated before this, so the case opens with the new cue already shown.
        WaitFor(1, OpenCue);
        Pool.Model.Owner.SetActiveCue(e.NewCue.UserProductID); 
    }
    #endregion

    #region Mediator Methods

    protected override void OnInit()
    {
        base.OnInit();

        animator = GetComponentFromChildWithName<Animator>(
        "cue_case");

        ButtonExit = GetComponentFromChildWithName<Button>(
        "ButtonExit");

        ButtonManageCues = GetComponentFromChildWithName<Button>(
        "ButtonManageCues");

        cuePanel = GetChildGameObject("PanelCue");

        // The buttons start hidden so the player cannot leave before the case has opened.
        ButtonExit.gameObject.SetActive(false);
        ButtonManageCues.gameObject.SetActive(false);

        Pool.Observer.AddListener<CueAddedEvent>(HandleCueAdded);

        AttachButtonListener("ButtonExit", OnExit);
        AttachButtonListener("ButtonManageCues", GoToCues);
    }

    #endregion

    #region UI handlers
    private void UpdateCuePanel()
    {
        // cue stays null until HandleCueAdded runs, and before that the panel is left untouched.
        if (cue != null)
        {
            cuePanel
                .GetComponent<CuePanelView>()
                .SetCue(cue, CuePanelView.CuePanelType.Case);
        }
    }

    private void OpenCue()
    {
        animator.SetTrigger("Show");

        Pool.Sfx.PlaySoundOnCam(SfxType.CueReward.CaseOpened);
        WaitFor(2, ShowExitButtons);
    }

    private void ShowExitButtons()
    {
        ButtonExit.gameObject.SetActive(true);
        ButtonManageCues.gameObject.SetActive(true);
    }

    private void GoToCues()
    {
        Pool.Observer.FireEvent(new ClubMenuTriggeredEvent(Assets.Scripts.Pool.Controller.AppFsm.ClubState.ClubMenuState.CuesOwned));
    }

    private void OnExit()
    {
        Pool.Observer.FireEvent(new BackButtonPressedEvent());
    }

    protected override void DoDestroy()
    {
        // The listener is removed again because the pop-up can close before any cue arrives, while
        // the handler is still subscribed.
        Pool.Observer.RemoveListener<CueAddedEvent>(HandleCueAdded);

        base.DoDestroy();
    }
    #endregion
}
