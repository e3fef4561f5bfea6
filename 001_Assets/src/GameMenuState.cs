/*
 * Main-menu view state. In creates the left bar and game menu views, reuses or creates the top
 * bar, and groups all three so that opening a menu in one closes the menus in the others. It
 * subscribes to login, match-start and UI open/close events, points the camera at a just-won
 * collectible when there is one, and starts background music. Out removes those subscriptions,
 * destroys the left bar and game menu, only disables the top bar, and stops the music. While a
 * listed popup is open the Settings button is hidden, and opening one of the intolerant popups
 * destroys any other open popup from that set.
 */
using Assets.Scripts.Pool.Controller.Commands;
using Assets.Scripts.Pool.Events.Platform;
using Assets.Scripts.Pool;
using UnityEngine;
using Drarorel.Multiplayer.Users;
using System.Collections.Generic;
using System;

public class GameMenuState : AbstractViewState
{

    /// <summary>
    /// View instances
    /// </summary>
    private GameMenuMediator gameMenuMed;
    private TopBarMediator topBarMed;
    private LeftBarMediator leftBarMed;
    private List<IItemGroupGUIMenu> _menuGroups;

    /// <summary>
    /// These popups will reduce Settings button on uppper panel
    /// </summary>
    private HashSet<Type> reducedGuiPopUps;
    /// <summary>
    /// Popups of which only one may be open at a time; HandleMenuOpened destroys the others when
    /// one of them opens.
    /// </summary>
    private HashSet<Type> intolerantPopUps;


    public GameMenuState()
    {
        // Both sets hold the same four types, but they are checked separately, so either can
        // change without affecting the other.
        reducedGuiPopUps = new HashSet<Type>();

        reducedGuiPopUps.Add(typeof(PreMatchPopUpMediator));
        reducedGuiPopUps.Add(typeof(ShopPopUpMediator));
        reducedGuiPopUps.Add(typeof(CuesPopUpMediator));
        reducedGuiPopUps.Add(typeof(OwnerInfoMediator));

        intolerantPopUps = new HashSet<Type>();
        intolerantPopUps.Add(typeof(ShopPopUpMediator));
        intolerantPopUps.Add(typeof(CuesPopUpMediator));
        intolerantPopUps.Add(typeof(PreMatchPopUpMediator));
        intolerantPopUps.Add(typeof(OwnerInfoMediator));

    }

    public override void In()
    {
        Pool.UI.IsVisibleAvatarIcons = true;

        _menuGroups =  new List<IItemGroupGUIMenu>();

        // Each assignment inside Add stores the created view in its field and in the group list in
        // one step.
        _menuGroups.Add(leftBarMed = Pool.UI.CreateViewByID<LeftBarMediator>());
        _menuGroups.Add(gameMenuMed = Pool.UI.CreateViewByID<GameMenuMediator>());


        // Out only disables the top bar, so one may survive from an earlier visit; it is reused
        // and re-enabled rather than created again.
        topBarMed = Pool.UI.GetInstance<TopBarMediator>(false);

        if (topBarMed == null)
        {
            topBarMed = Pool.UI.CreateViewByID<TopBarMediator>();

        }
        else
        {
            topBarMed.SetEnable(true);
        }

        _menuGroups.Add(topBarMed);

        foreach (IItemGroupGUIMenu iGr in _menuGroups)
        {
            iGr.OnOpenMenu += MenuOpenHandler;
        }

        // A failed login and a successful login both end in HandleLogInFinished, which removes the
        // loading popup that LoginOrLogoutFb showed.
        Pool.Observer.AddListener<FbLogInFailedEvent>(HandleLogInFinished);

        Pool.Observer.AddListener<OwnerLoggedInEvent>(HandleLogInFinished);

        // The matching cancel event is only listened for once a match start begins; see
        // OnMatchStarting.
        Pool.Observer.AddListener<MatchStartingEvent>(OnMatchStarting);

        Pool.UI.Opened += HandleMenuOpened;
        Pool.UI.Closed += HandleMenuClosed;

        // If was recently won prize, then show it on room view
        if (Pool.Model.LastWonReward != null && Pool.Model.LastWonReward.Prize is WinCollectibleItem)
        {
            // Requires the room view to exist and to hold an object for the won item's ID, because
            // both results are dereferenced without null checks.
            RoomMediator roomMediator = Pool.UI.GetInstance<RoomMediator>(false);
            GameObject collectibleItem = roomMediator.GetCollectibleGameObject((Pool.Model.LastWonReward.Prize as WinCollectibleItem).Item.ID);
            Pool.Observer.FireEvent(new CameraCloseUpEvent(false, collectibleItem.transform.position));
        }else {
            // With no won collectible, the close-up event is fired without a target position.
            Pool.Observer.FireEvent(new CameraCloseUpEvent(false));
        }

        Pool.Sfx.PlaySoundOnCam(SfxType.Music.BackgroundMusic1, 1f, true, 2f);

        // When the top bar's UI is null, enabling the bars is skipped.
        if (topBarMed.UI != null)
        {
            topBarMed.SetEnable(true);
            topBarMed.DisableButtons(false, true);
            leftBarMed.SetEnable(true);
            gameMenuMed.SetEnable(true);
        }


        // Passing null closes the menus in every group, since no group equals null, so the state
        // opens with all menus shut.
        MenuOpenHandler(null);

        // Lets the device screen dim after 120 seconds without input.
        Screen.sleepTimeout = 120;

    }

    /// <summary>
    /// Example: opening ShopPopUpMediator hides Settings and then destroys any open
    /// CuesPopUpMediator, PreMatchPopUpMediator or OwnerInfoMediator, while the shop itself is
    /// skipped by the equality check.
    /// </summary>
    private void HandleMenuOpened(Type t)
    {
        if (reducedGuiPopUps.Contains(t))
        {
            gameMenuMed.SetSettingsVisible(false);
        }

        if (intolerantPopUps.Contains(t))
        {
            //Destroy intolerant popups
            foreach (var intPopUp in intolerantPopUps)
            {
                if (intPopUp == t)
                {
                    continue;
                }
                BaseMediator mediator = Pool.UI.GetInstance(intPopUp, false);

                if (mediator != null)
                {
                    mediator.Destroy();
                }
            }
        }
    }

    private void HandleMenuClosed(Type t)
    {
        // This checks the popup left on top after the close rather than the closed type t, so
        // Settings stays hidden while another reducing popup is still on top.
        IPopUpMediator _popup = Pool.UI.TopPopUp;

        if (_popup == null || !reducedGuiPopUps.Contains(_popup.GetType()))
        {
            gameMenuMed.SetSettingsVisible(true);
        }
    }


    private void OnMatchStarting(MatchStartingEvent obj)
    {
        // The cancel listener is registered here and removed either when it fires or in Out.
        Pool.Observer.AddListener<MatchStartingCancelEvent>(OnMatchStartingCancel);

        topBarMed.SetEnable(false);
        leftBarMed.SetEnable(false);
        gameMenuMed.SetEnable(false);
    }

    private void OnMatchStartingCancel(MatchStartingCancelEvent ev)
    {
        Pool.Observer.RemoveListener<MatchStartingCancelEvent>(OnMatchStartingCancel);

        topBarMed.SetEnable(true);
        topBarMed.UpdateValues();

        leftBarMed.SetEnable(true);
        gameMenuMed.SetEnable(true);
    }


    /// <summary>
    /// Method want to say that we can only open one bar on screen other bars would be closed
    /// </summary>
    private void MenuOpenHandler(BaseMediator openedMenu)
    {
        foreach (IItemGroupGUIMenu iMed in _menuGroups)
        {
            if (iMed != openedMenu)
            {
                iMed.CloseMenus();
            }
        }
    }


    public override void Out()
    {
        Pool.UI.Opened -= HandleMenuOpened;
        Pool.UI.Closed -= HandleMenuClosed;

        Pool.Observer.RemoveListener<MatchStartingEvent>(OnMatchStarting);
        Pool.Observer.RemoveListener<MatchStartingCancelEvent>(OnMatchStartingCancel);

        Pool.Observer.RemoveListener<FbLogInFailedEvent>(HandleLogInFinished);

        Pool.Observer.RemoveListener<OwnerLoggedInEvent>(HandleLogInFinished);

        foreach (IItemGroupGUIMenu iGr in _menuGroups)
        {
            iGr.OnOpenMenu -= MenuOpenHandler;
        }

        _menuGroups = null;

        //Destroying all assigned views
        gameMenuMed.Destroy();
        // The top bar is disabled rather than destroyed, so the next state can get it again
        // through GetInstance.
        topBarMed.SetEnable(false);
        leftBarMed.Destroy();

        Pool.Sfx.StopSound(SfxType.Music.BackgroundMusic1, 1f);
    }


    /// <summary>
    /// Shows a loading popup first. If the owner is logged in through Facebook, a confirmation
    /// dialog is shown and OK queues a logout; otherwise a login is queued at once. Back calls
    /// HandleLogInFinished directly to remove the loading popup, because no login event will arrive
    /// in that case. Any open owner info popup is destroyed in both branches.
    /// </summary>
    public void LoginOrLogoutFb()
    {
        bool isFb = Pool.Service.Platform.LoginManager.IsFacebook;

        Pool.UI.ShowPopUp<LoadingScreenPopUpMediator>();

        if (isFb)
        {
            DialogPopUpMediator dialog = Pool.UI.ShowPopUp<DialogPopUpMediator>();

            dialog.Header = Pool.Loc.Dialogs.FacebookDisconnect.Header();
            dialog.Message = Pool.Loc.Dialogs.FacebookDisconnect.Message();
            dialog.Message3 = Pool.Loc.Dialogs.FacebookDisconnect.Message3();
            dialog.Buttons = new ButtonProperties[] {
                        new ButtonProperties() { Label = Pool.Loc.ButtonOk , CallBack =() => {
                            Pool.CmdQueue.Add(new OwnerLogoutFromFbCmd());
                        }},
                        new ButtonProperties() { Label = Pool.Loc.ButtonBack, CallBack = ()=> {
                            HandleLogInFinished(null);
                        }, IsDefault = true
                        }
                };
        }
        else
        {
            Pool.CmdQueue.Add(new OwnerLoginToFbCmd());
        }

        OwnerInfoMediator owner = Pool.UI.GetInstance<OwnerInfoMediator>(false);

        if (owner != null)
        {
            owner.Destroy();
        }
    }

    private void HandleLogInFinished(object e)
    {

        // The parameter is ignored, so this one handler can serve both login event types and the
        // dialog's Back button, which passes null.
        LoadingScreenPopUpMediator _loading = Pool.UI.GetInstance<LoadingScreenPopUpMediator>(false);

        if (_loading != null)
        {
            _loading.Destroy();
        }

        topBarMed.SetEnable(true);

    }
}
