/*
 * Manages the pre-match UI. In keeps the device awake and mutes the background-music effects, and
 * StartTransitionIn creates the GUI, whose camera-open animation completion invokes the caller's
 * callback. On each state change, HandlePreMatchStageChanged shows or destroys every candidate
 * popup according to a fixed table of type and state pairs, then configures the connecting popup.
 * StartTransitionToMatch shows greetings, calls back after VS_ANIMATION_TIME and removes the
 * popups. The gui is created only by StartTransitionIn, so Out and the OpponentChoosing state
 * depend on it having run first.
 */
using Assets.Scripts.Pool;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Utils;
using Type = System.Type;
using Action = System.Action;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PreMatchScreen : AbstractViewScreen
{
    private const float VS_ANIMATION_TIME = 3f;

    private PreMatchGuiMediator gui;
    private List<Type> possibleMediators;
    /// <summary>
    /// Holds at most one open instance per mediator type, keyed by that type.
    /// </summary>
    private Dictionary<Type, BaseMediator> activeMediators;
    /// <summary>
    /// A pair means that popup type is visible in that state; every other state destroys it. Tuple
    /// equality is by value, so a freshly built tuple finds a matching entry.
    /// </summary>
    private HashSet<Tuple<Type, PreMatchState>> mediatorsRules;

    public PreMatchScreen() : base()
    {
        possibleMediators = new List<Type>();

        possibleMediators.Add(typeof(ConnectingPopUpMediator));
        possibleMediators.Add(typeof(PreMatchFriendsSelectMediator));

        activeMediators = new Dictionary<Type, BaseMediator>();

        mediatorsRules = new HashSet<Tuple<Type, PreMatchState>>()
        {
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.LobbyWithFriendEntered) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.LobbyPvEEntered) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.LobbyPvPEntered) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.LobbyPvPEnteredCanExit) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.RoomJoined) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.FriendRespondWaiting) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.FriendRespondWaitingCanExit) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.MatchStarted) },
            { new Tuple<Type, PreMatchState>(typeof(ConnectingPopUpMediator), PreMatchState.OpponentConnected) },

            { new Tuple<Type, PreMatchState>(typeof(PreMatchFriendsSelectMediator), PreMatchState.OpponentChoosing) },
        };
    }

    /******************
     * Transition
     *******************/

    public override void Destroy()
    {
        base.Destroy();

        // Popups are torn down here as well as in Out and StartTransitionToMatch; DestroyMediator
        // ignores types that are not open.
        DestroyAllMediators();
    }

    public override void In()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Pool.Sfx.MuteEffects(SfxType.Music.BackgroundMusic1, 0.1f);
    }

    public void StartTransitionIn(Action onTransitionFinished)
    {
        gui = Pool.UI.CreateUI<PreMatchGuiMediator>();
        gui.OnCamOpenAnimComplete = onTransitionFinished;
    }

    public override void Out()
    {
        Pool.Sfx.UnMuteEffects(SfxType.Music.BackgroundMusic1);

        DestroyAllMediators();

        gui.Destroy();

        base.Out();
    }

    public void StartTransitionToMatch(Action onTransitionFinished)
    {
        // Greetings are scheduled through DelayedActions with zero delay, while the callback waits
        // the full vs animation time.
        DelayedActions.WaitFor(0f, () => Pool.UI.Club.ShowGreetings());
        DelayedActions.WaitFor(VS_ANIMATION_TIME, onTransitionFinished);
        DestroyAllMediators();
    }

    /// <summary>
    /// For example, RoomJoined shows (or keeps) the connecting popup and destroys the friends
    /// selector, while OpponentChoosing does the reverse. In that case the connecting-popup setup
    /// below is skipped, and the GUI is reset.
    /// </summary>
    public void HandlePreMatchStageChanged(PreMatchState newState)
    {
        foreach (Type possibleMediator in possibleMediators)
        {
            if (mediatorsRules.Contains(new Tuple<Type, PreMatchState>(possibleMediator, newState)))
            {
                ShowMediator(possibleMediator);
            }
            else
            {
                DestroyMediator(possibleMediator);
            }
        }

        ConnectingPopUpMediator connectingMediator = GetOpenedMediator<ConnectingPopUpMediator>();
        if (connectingMediator != null)
        {
            // The back button is enabled only in the two CanExit states, and the time slider only
            // in the two PvP lobby states.
            connectingMediator.SetBackButtonEnabled((newState == PreMatchState.LobbyPvPEnteredCanExit) || (newState == PreMatchState.FriendRespondWaitingCanExit));
            connectingMediator.SetTimeSliderEnabled((newState == PreMatchState.LobbyPvPEntered) || (newState == PreMatchState.LobbyPvPEnteredCanExit));
            connectingMediator.SetUIByState(newState);
        }

        if (newState == PreMatchState.OpponentChoosing)
        {
            gui.Reset();
        }
    }

    /************************
     * Mediators
     ************************/

    private TMediator GetOpenedMediator<TMediator>() where TMediator : BaseMediator
    {
        BaseMediator mediator;
        // The result is null when the type is not open or the stored instance is not of that type.
        activeMediators.TryGetValue(typeof(TMediator), out mediator);
        return mediator as TMediator;
    }

    /// <summary>
    /// Reuses an open instance and creates one only when absent. Only types from possibleMediators
    /// reach here, and CreateMediator handles both.
    /// </summary>
    private BaseMediator ShowMediator(Type type)
    {
        BaseMediator mediator;
        activeMediators.TryGetValue(type, out mediator);
        if (mediator == null)
        {
            mediator = CreateMediator(type);
            activeMediators[type] = mediator;
        }
        return mediator;
    }

    /// <summary>
    /// Does nothing when the type is not open. Removing the entry makes the next ShowMediator
    /// create a fresh instance.
    /// </summary>
    private void DestroyMediator(Type type)
    {
        BaseMediator mediator;
        activeMediators.TryGetValue(type, out mediator);
        if (mediator != null)
        {
            mediator.Destroy();
            activeMediators.Remove(type);
        }
    }

    private void DestroyAllMediators()
    {
        // This iterates the fixed type list rather than activeMediators, so DestroyMediator can
        // remove dictionary entries without disturbing the loop.
        foreach (Type possibleMediator in possibleMediators)
        {
            DestroyMediator(possibleMediator);
        }
    }

    private BaseMediator CreateMediator(Type type)
    {
        // Maps each known type to its popup creation call, and returns null for any other type.
        if (type == typeof(ConnectingPopUpMediator))
        {
            return Pool.UI.CreatePopUp<ConnectingPopUpMediator>();
        }
        else if (type == typeof(PreMatchFriendsSelectMediator))
        {
            return Pool.UI.CreatePopUp<PreMatchFriendsSelectMediator>();
        }
        return null;
    }
}
