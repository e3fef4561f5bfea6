/*
 * Runs the in-match overlay: the portraits, the chat and menu buttons, the aim-ball preview, a
 * sync indicator and one pop-up panel at a time. OnInit looks up the child widgets by name,
 * subscribes to match events and records the screen rectangles that count as UI. The event
 * handlers then drive the rest. Aiming zooms the UI in and slides the button strip away. Input
 * changes enable the aim ball and hide the sync indicator. Most touches, back presses and pauses
 * close whichever panel is open. The `menu` field holds the single open panel, and `CloseMenu` or
 * `OnMenuClosed` must clear it.
 */
using Pool = Assets.Scripts.Pool;
using MatchAppState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.View.GUIs.MatchGui.MatchMenu;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Matches;
using UnityEngine;
using UnityEngine.UI;


public class BaseMatchGUIMediator : BaseMediator
{
    /// <summary>
    /// Exposed for other code to reach; it is hidden in the Inspector because OnInit fills it from
    /// the "BallPreview" child.
    /// </summary>
    [HideInInspector] public AimBall AimBall;
    Button menuButton, chatButton, ownerButton, opponentButton;
    GameObject ownerProfileParent, opponentProfileParent, settingParent;
    protected PlayerPortrait ownerPortrait, opponentPortrait;

    RectTransform roundAndBet;
    protected RectTransform guiGameButtons;
    /// <summary>
    /// World Y of the button strip, captured once in OnInit; zooming out always returns the strip
    /// to this height.
    /// </summary>
    float guiGameButtonsStartY;

    protected float lastPosition = 0;

    /// <summary>
    /// Screen regions that count as UI for GetIsPositionInUiRects: the menu button, the aim-ball
    /// background, both portrait buttons and the chat button.
    /// </summary>
    List<RectTransform> rects;
    MatchPlayer currentPlayer;

    /// <summary>
    /// The one pop-up panel currently open, or null; ToggleMenu, CloseMenu and OnMenuClosed are the
    /// only places that change it.
    /// </summary>
    BaseMediator menu;

    /// <summary>
    /// Remembers the wanted indicator state so a request made before OnInit has found the indicator
    /// is applied once it exists.
    /// </summary>
    bool syncIndicatorEnabled = false;
    GameObject syncIndicator;

    Animator opponentBubbleAnimator;

    protected override void PreInit()
    {
        // Sets the special pop-up parent's transform as UIParent.
        UIParent = Pool.Pool.UI.SpecialPopUpParent.transform;
    }

    protected override void OnInit()
    {
        base.OnInit();

        Pool.Pool.Observer.AddListener<AimingStatusEvent>(HandleAimStatus);
        Pool.Pool.Observer.AddListener<PointInUiNotifyEvent>(HandlePointInUiNotify);
        Pool.Pool.Observer.AddListener<TouchedIntoSceneEvent>(HandleTouchedIntoScene);
        Pool.Pool.Observer.AddListener<BackButtonPressedEvent>(HandleBackButtonPressed);
        Pool.Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChanged);
        Pool.Pool.Observer.AddListener<ResponceTimeoutExpiredEvent>(HandleResponceAwaiting);
        Pool.Pool.Observer.AddListener<ApplicationPauseStateChangedEvent>(HandlePauseApplication);

        ownerButton = GetComponentFromChildWithName<Button>("OwnerPortraitGroup");
        opponentButton = GetComponentFromChildWithName<Button>("OpponentPortraitGroup");
        chatButton = GetComponentFromChildWithName<Button>("ButtonChat");
        menuButton = GetComponentFromChildWithName<Button>("ButtonMenu");

        ownerPortrait = GetComponentFromChildWithName<PlayerPortrait>("OwnerPortrait");
        opponentPortrait = GetComponentFromChildWithName<PlayerPortrait>("OpponentPortrait");
        guiGameButtons = GetComponentFromChildWithName<RectTransform>("PrefabGuiGameButtons");
        opponentBubbleAnimator = GetComponentFromChildWithName<Animator>("OpponentOnTurnMessage");
            

        ownerProfileParent = GetChildGameObject("PlayerInfoParent");
        opponentProfileParent = GetChildGameObject("OpponentPlayerInfoParent");
        settingParent = GetChildGameObject("OwnerMatchSettingsPanel");


        AimBall = GetComponentFromChildWithName<AimBall>("BallPreview");

        var opponentName = GetTextField("OpponentTextName");

        // The opponent may be absent from the model, in which case the opponent portrait and name
        // are left unset.
        ownerPortrait.SetUser(Pool.Pool.Model.Owner);
        if (Pool.Pool.Model.Opponent != null)
        {
            opponentPortrait.SetUser(Pool.Pool.Model.Opponent);
            opponentName.text = Pool.Pool.Model.Opponent.Nick;
        }

        // Read before any zoom moves the strip, so it records the resting height.
        guiGameButtonsStartY = guiGameButtons.position.y;

        ownerPortrait.Init();
        opponentPortrait.Init();
        AimBall.Init();

        rects = new List<RectTransform>();
        rects.Add(menuButton.GetComponent<RectTransform>());
        rects.Add(AimBall.Bg.GetComponent<RectTransform>());
        rects.Add(ownerButton.GetComponent<RectTransform>());
        rects.Add(opponentButton.GetComponent<RectTransform>());
        rects.Add(chatButton.GetComponent<RectTransform>());

        if (Pool.Pool.Model.Match != null)
        {
            // If the base has not yet marked the mediator as initialized, this call only stores
            // the player and does not touch the portraits.
            this.SetActivePlayer(Pool.Pool.Model.Match.GetUserOnTurn());
        }
        // Both turn highlights start off whatever SetActivePlayer did above; the next
        // SetActivePlayer call turns one on.
        opponentPortrait.SetActive(false);
        ownerPortrait.SetActive(false);

        syncIndicator = GetChildGameObject("Synchronization");
        syncIndicator.SetActive(syncIndicatorEnabled);

        AttachButtonListener(menuButton.gameObject, HandleMenuButtonClick);
        AttachButtonListener(chatButton.gameObject, HandleChatButtonClick);
        AttachButtonListener(ownerButton.gameObject, HandleOwnerPortraitClick);
        AttachButtonListener(opponentButton.gameObject, HandleOpponentPortraitClick);
    }

    protected override void DoDestroy()
    {
        // Destroys any open panel before unsubscribing, so no pop-up outlives this mediator.
        CloseMenu();

        Pool.Pool.Observer.RemoveListener<PointInUiNotifyEvent>(HandlePointInUiNotify);
        Pool.Pool.Observer.RemoveListener<TouchedIntoSceneEvent>(HandleTouchedIntoScene);
        Pool.Pool.Observer.RemoveListener<BackButtonPressedEvent>(HandleBackButtonPressed);
        Pool.Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChanged);
        Pool.Pool.Observer.RemoveListener<ResponceTimeoutExpiredEvent>(HandleResponceAwaiting);
        Pool.Pool.Observer.RemoveListener<ApplicationPauseStateChangedEvent>(HandlePauseApplication);

        Pool.Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimStatus);
    }

    public void SetActivePlayer(MatchPlayer player)
    {
        // Stored even before initialization, because HandleTouchedIntoScene compares against it.
        currentPlayer = player;
        if (!inited)
            return;
        // Exactly one portrait is highlighted: the owner's when the owner is on turn, otherwise
        // the opponent's.
        if (player.UserID == Pool.Pool.Model.Match.GetOwner().UserID)
        {
            opponentPortrait.SetActive(false);
            ownerPortrait.SetActive(true);
        }
        else
        {
            opponentPortrait.SetActive(true);
            ownerPortrait.SetActive(false);
        }
        AimBall.ResetAim();
    }

    public void SetAimBallVisibility(bool b)
    {
        AimBall.SetVisibility(b);
    }

    /// <summary>
    /// Safe to call before OnInit; the flag is kept and applied once the indicator is found.
    /// </summary>
    void SetSyncVisibility(bool b) {
        syncIndicatorEnabled = b;
        if (syncIndicator != null)
            syncIndicator.SetActive(syncIndicatorEnabled);
    }

    void ZoomUiOut()
    {
        if (!inited)
            return;
        ownerPortrait.ZoomOut();
        opponentPortrait.ZoomOut();
        // Slides the button strip back to its captured start height over one second and re-enables
        // the buttons that ZoomUiIn disabled.
        iTween.MoveTo(guiGameButtons.gameObject, new Vector3(guiGameButtons.position.x, guiGameButtonsStartY, 0.0f), 1.0f);

        ownerButton.interactable = true;
        opponentButton.interactable = true;
        chatButton.interactable = true;
        menuButton.interactable = true;
    }

    void ZoomUiIn()
    {
        if (!inited)
            return;
        ownerPortrait.ZoomIn();
        opponentPortrait.ZoomIn();
        var menuButtonRt = menuButton.GetComponent<RectTransform>();
        // Moves the strip down by the menu button's scaled height plus its anchored Y. For
        // example, height 100, scale 1 and anchored Y 20 move it 120 below the start height.
        var moveY = menuButtonRt.rect.height * menuButtonRt.localScale.y + menuButtonRt.anchoredPosition.y;
        iTween.MoveTo(guiGameButtons.gameObject, new Vector3(guiGameButtons.position.x, guiGameButtonsStartY - moveY, 0.0f), 1.0f);
        ownerButton.interactable = false;
        opponentButton.interactable = false;
        chatButton.interactable = false;
        menuButton.interactable = false;
    }

    void CloseMenu()
    {
        if (menu != null)
        {
            // Unsubscribes first so the panel's own Closed event cannot run OnMenuClosed on a
            // reference that is being cleared.
            menu.Closed -= OnMenuClosed;
            menu.Destroy();
            menu = null;
        }
    }

    void ToggleMenu<T>(GameObject parent, string subFolder = "", bool onBackground = false)
        where T : BaseMediator, IMatchMenuMediator
    {
        // Decided before closing. Pressing the button of the panel already open closes it. Any
        // other panel type is closed and replaced; for example, with chat open, the menu button
        // swaps chat for settings.
        var willOpen = !(menu is T);

        CloseMenu();

        Pool.Pool.Sfx.PlaySoundOnCam(
            (willOpen
                ? SfxType.MenuAndSystem.MenuOpen
                : SfxType.MenuAndSystem.MenuClose), 1f);

        if (willOpen)
        {
            // The new panel is the only one open, and it is tracked until it closes itself or
            // CloseMenu destroys it.
            menu = Pool.Pool.UI.CreateView<T>(parent, subFolder, onBackground);
            menu.Closed += OnMenuClosed;
        }
    }

    /// <summary>
    /// True when the screen point falls inside any fixed UI rect or inside the open panel's
    /// bounding rectangle, all tested against the camera named "Canvas Camera".
    /// </summary>
    public bool GetIsPositionInUiRects(Vector2 v)
    {
        for (int i = 0; i < rects.Count; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(rects[i], v, CameraUtil.GetCameraByName("Canvas Camera")))
            {
                return true;
            }
        }
        // The panel is stored as a BaseMediator, so it is cast back to IMatchMenuMediator;
        // ToggleMenu's constraint guarantees every stored panel implements it.
        if (menu!=null && RectTransformUtility.RectangleContainsScreenPoint((menu as IMatchMenuMediator).BoundingRectangle(), v, CameraUtil.GetCameraByName("Canvas Camera")))
        {
            return true;
        }
        return false;
    }

    //HANDLERS:

    void HandlePauseApplication(ApplicationPauseStateChangedEvent obj)
    {
        CloseMenu();
    }

    void HandleChatButtonClick()
    {
        ToggleMenu<MatchChatPanelMediator>(settingParent, "MatchGui/MatchMenu", true);
    }

    void HandleMenuButtonClick()
    {
        ToggleMenu<MatchSettingsPanelMediator>(settingParent, "MatchGui/MatchMenu", true);
    }

    void HandleOwnerPortraitClick()
    {
        ToggleMenu<OwnerPlayerInfoMediator>(ownerProfileParent);
    }

    void HandleOpponentPortraitClick()
    {
        ToggleMenu<OpponentPlayerInfoMediator>(opponentProfileParent);
    }

    void HandlePointInUiNotify(PointInUiNotifyEvent e)
    {
        // A point outside the UI closes any open panel; a point inside leaves it open.
        if (!e.IsInUI)
        {
            CloseMenu();
        }
    }

    /// <summary>
    /// Runs when a panel closes by itself. Clearing the reference keeps a later CloseMenu from
    /// destroying it again, and ToggleMenu then treats the next press as an open.
    /// </summary>
    void OnMenuClosed(System.Type obj)
    {
        menu.Closed -= OnMenuClosed;
        menu = null;
    }


    protected virtual void HandleAimStatus(AimingStatusEvent e)
    {
        // The UI zooms in only while the owner is aiming on the owner's turn; any other aiming
        // state, or the opponent's turn, zooms out.
        if (e.State == AimingStatusState.Active && Pool.Pool.Model.Match.IsOwnerTurn())
        {
            ZoomUiIn();
        }
        else
        {
            ZoomUiOut();
        }
    }

    void HandleTouchedIntoScene(TouchedIntoSceneEvent e)
    {
        if (Pool.Pool.Model.Match == null)
            return;
        // A tap while the opponent is on turn shows the opponent's bubble and plays the wrong-tap
        // sound. A tap on the owner's turn plays the sound only while a shot animation runs.
        // Either way the open panel is closed.
        if (currentPlayer.UserID != Pool.Pool.Model.Match.GetOwner().UserID)
        {
            opponentBubbleAnimator.SetTrigger("Show");
            Pool.Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.WrongTap, 1f);
        }
        else if (Pool.Pool.Model.IsShotAnimPlaying)
        {
            Pool.Pool.Sfx.PlaySoundOnCam(SfxType.MatchInterface.WrongTap, 1f);
        }
        CloseMenu();
    }

    void HandleBackButtonPressed(BackButtonPressedEvent e)
    {
        CloseMenu();
    }

    void HandleMatchInputChanged(MatchInputChangedEvent e)
    {
        ZoomUiOut();
        // Any input other than None means the match is responding again, so the indicator that
        // HandleResponceAwaiting showed is hidden.
        if(e.Input!=MatchAppState.MatchInput.None)
            SetSyncVisibility(false);
        // The aim ball accepts input only when the owner holds the input.
        AimBall.SetEnabled(e.Input==MatchAppState.MatchInput.Owner);
    }

    void HandleResponceAwaiting(ResponceTimeoutExpiredEvent e)
    {
        // Shown when a response timeout expires; it stays on until the match input changes to
        // something other than None.
        SetSyncVisibility(true);
    }
}
