/*
 * Drives the pre-match pop-up, where the player picks a stage and pays its entry fee. The stage
 * selector tab reports changes through OnStageChanging and OnStageChanged, which dim the play
 * button and update the fee display and selectedStageID. Pressing play checks the StartMatchCmd
 * and the stage's reward collection; StartPlay then locks the UI and animates the fee out through
 * the top bar. Only when that animation ends is the pre-match state entered and the kept command
 * queued, unless CancelMatch came in meanwhile. The camera close-up turned on in OnInit is turned
 * off on destroy unless a match was started.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.Scripts.Pool.Controller.Commands.MultiplayerMatch;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Games;
using Drarorel.Multiplayer.Products;

public class PreMatchPopUpMediator :TabsMediator, IPopUpMediator
{
    List<GameObject> stageButtons;
    List<GameObject> cueButtons;
    Text coinsEntryFee, cashEntryFee;
    
    CanvasGroup playButtonGroup;
    GameObject coinsEntryGroup, cashEntryGroup;

    private Button _playButton;
    private Button _buttonBack;
    /// <summary>
    /// Stage used for play. It is set on init to the first defined stage, then on every stage
    /// change.
    /// </summary>
    short selectedStageID = 0;
    TopBarMediator _topBar;
    /// <summary>
    /// _buttonsDisable is set once StartPlay begins the fee transfer and blocks tab switches.
    /// _cancellMatch records a CancelMatch that arrives during that transfer.
    /// </summary>
    private bool _cancellMatch;
    private bool _buttonsDisable;
    private bool _returnCamera = true;
    /// <summary>
    /// Built in CanStartPlay and kept, so the same command is queued after the fee animation.
    /// </summary>
    private StartMatchCmd cmd;


    protected override void OnTabSwitch(int newIndex, bool value, bool dispatch = true)
    {
        if (_buttonsDisable)
        {
            return;
        }
        base.OnTabSwitch(newIndex,value,dispatch);

        // Subscribes to the selector while its tab is shown and unsubscribes when it is hidden, so
        // a hidden tab does not change the fee.
        if (CreatedContent[newIndex] != null)
        {
            var content = CreatedContent[newIndex];
            if (content is StageSelectorTabMediator)
            {
                var stageSelector = (StageSelectorTabMediator)content;
                if (value)
                {
                    stageSelector.OnStageChanged += HandleStageChanged;
                    stageSelector.OnStageChanging += HandleStageChanging;
                }
                else
                {
                    stageSelector.OnStageChanged -= HandleStageChanged;
                    stageSelector.OnStageChanging -= HandleStageChanging;
                }

                // A selector that already has a stage pushes it here at once, so the fee and id
                // match the tab being shown.
                if (stageSelector.selectedStage != 0)
                {
                    HandleStageChanged(Pool.Defs.Stages.GetItemById(stageSelector.selectedStage));
                }
            }
        }
    }
    void HandleStageChanging()
    {
        if (playButtonGroup != null)
        {
            playButtonGroup.alpha = 0.4f;
        }
        _playButton.enabled = false;
    }
    void HandleStageChanged(Stage stage)
    {
        if (playButtonGroup != null)
        {
            playButtonGroup.alpha = 1f;
        }
        if (_playButton != null)
        {
            _playButton.enabled = true;
        }

        // Only Credits and Cash fees update the display; any other currency changes only the
        // stored id.
        if (stage.EntryFee.Currency == CurrencyType.Credits)
        {
            if (coinsEntryGroup != null)
            {
                coinsEntryGroup.SetActive(true);
                cashEntryGroup.SetActive(false);
            }
            coinsEntryFee.text = stage.EntryFee.Amount.ToString();
        }
        else if (stage.EntryFee.Currency == CurrencyType.Cash)
        {
            if (coinsEntryGroup != null)
            {
                coinsEntryGroup.SetActive(false);
                cashEntryGroup.SetActive(true);
            }
            cashEntryFee.text = stage.EntryFee.Amount.ToString();
        }

        selectedStageID = stage.ID;
    }

    protected override void OnInit()
    {
        base.OnInit();
        AttachButtonListener("PlayButton", HandlePlayClick);
        AttachButtonListener("ButtonBack", Destroy);

        Pool.Observer.FireEvent(new CameraCloseUpEvent(true));

        coinsEntryFee = GetTextField("TextCoinsEntryFeeAmount");
        cashEntryFee = GetTextField("TextCashEntryFeeAmount");
        _playButton = this.GetComponentFromChildWithName<Button>("PlayButton");
        _buttonBack = this.GetComponentFromChildWithName<Button>("ButtonBack");

        var stages = Pool.Defs.Stages.GetAllItems().ToList();
        // This runs before the groups below are looked up, so here only the fee text and
        // selectedStageID are set; the null checks in HandleStageChanged allow this. stages[0]
        // needs at least one defined stage.
        HandleStageChanged(stages[0]);


        playButtonGroup = GetChildGameObject("PlayButtonGroup").GetComponent<CanvasGroup>();
        coinsEntryGroup = GetChildGameObject("EntryFeePanel");
        cashEntryGroup = GetChildGameObject("EntryFeePanelHC");
        _topBar = Pool.UI.GetInstance<TopBarMediator>(false);
    }

    protected override void DoDestroy()
    {
        if (_returnCamera)
        {
            Pool.Observer.FireEvent(new CameraCloseUpEvent(false));
        }
        base.DoDestroy();
    }

    void HandlePlayClick()
    {
        PoolAnalitics.LogGameUiAction("stage", "play", 0, selectedStageID.ToString());
        
        if (CanStartPlay())
        {
            StartPlay();
        }
    }

    private bool CanStartPlay()
    {
        cmd = new StartMatchCmd(selectedStageID);
        // A command that cannot run is still queued, and play stops here.
        if (!cmd.CanExecute())
        {
            Pool.CmdQueue.Add(cmd);
            return false;
        }
        
        var stage = Pool.Defs.Stages.GetItemById(selectedStageID);
        // A stage whose reward collection the player already owns in full asks for confirmation
        // first. OK calls StartPlay directly, and Back only closes the dialog.
        if (stage.RewardCollectionID > 0 && Pool.Model.Inv.HaveAllItemsFromCollection(stage.RewardCollectionID))
        {
            var prompt = Pool.UI.CreatePopUp<DialogPopUpMediator>();
            prompt.Header = Pool.Loc.Dialogs.NoCollectionForPlay.Header();
            prompt.Message = Pool.Loc.Dialogs.NoCollectionForPlay.Message();
            prompt.Message2 = Pool.Loc.Dialogs.NoCollectionForPlay.Message2();
            prompt.CoinsAmount = Pool.Model.Inv.HighestValueOfCollection(stage.RewardCollectionID, 3, -1);
            prompt.Buttons = new[]
            {
                new ButtonProperties
                {
                    Label = Pool.Loc.ButtonOk,
                    CallBack = StartPlay
                },
                new ButtonProperties
                {
                    Label = Pool.Loc.ButtonBack,
                    IsDefault = true
                }
            };
            return false;
        }

        return true;

    }

    public void StartPlay()
    {
        _buttonsDisable = true;
        _playButton.interactable = false;
        _buttonBack.interactable = false;

        if (CreatedContent[tabIndex] != null)
        {
            var content = CreatedContent[tabIndex];
            if (content is StageSelectorTabMediator)
            {
                var stageSelector = (StageSelectorTabMediator)content;
                stageSelector.SetStageScrollEnable(false);
            }
        }

        var matchCost = Pool.Defs.Stages.GetItemById(selectedStageID).EntryFee;
        // The fee is passed negated, with a duration of 1, starting from the coin image in the
        // play button group; no progress callback is given.
        _topBar.TransferCurrency(matchCost.Currency, -matchCost.Amount, 1, GetChildGameObject(playButtonGroup.gameObject, "ImageCoins").transform.position, null, HandlePayEntryFeeAnimFinished);
    }

    public void CancelMatch()
    {
        // While the fee animation runs, the cancel is only recorded, and it is carried out when
        // the animation ends.
        if (_buttonsDisable)
        {
            _cancellMatch = true;
        }
        else
        {
            Destroy();
        }
    }
    private void HandlePayEntryFeeAnimFinished()
    {
        if (_cancellMatch)
        {
            // The top bar values are refreshed before the pop-up closes on a cancelled match.
            _topBar.UpdateValues();
            Destroy();
        }
        else
        {
            Pool.UI.IsVisibleAvatarIcons = true;
            // Stops DoDestroy from ending the camera close-up, since the match goes ahead.
            _returnCamera = false;
            Pool.Controller.Fsm.SwitchState(new PreMatchStateCtrl(Pool.Defs.Stages.GetItemById(selectedStageID)));
            Destroy();
            // The kept StartMatchCmd is queued only after the state switch and Destroy.
            Pool.CmdQueue.Add(cmd);
        }
    }
}
