/*
 * Runs the pool match view. In builds the balls, the cue and two aim shooters, subscribes the
 * handlers to observer events and registers a per-frame Update, and Out undoes all of this. A turn
 * goes through three events: MatchInputChangedEvent picks the active shooter and current player,
 * PlayShotEvent stores the shot and starts the cue animation, and CueShotAnimationFinishedEvent
 * builds a physics playback from that stored shot and runs it as a coroutine. The stored
 * lastPlayShotEvent is shared between the last two, so PlayShotEvent must arrive first. An aim
 * guide along the first AI-suggested shot appears when the user cannot aim and is removed by
 * aiming input or after 3.5 seconds.
 */
using MatchAppState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using UnityEngine;
using Assets.Scripts.Pool;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.Events.Match;
using System.Collections;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Events.Camera;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Controller.AppFsm;
using System.Collections.Generic;
using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.View.Aiming;
using Assets.Scripts.Pool.View.Camera;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Users;
using Drarorel.ClientSDK.Core;
using Drarorel.DPPE.ai;
using AIPlayer = Drarorel.Multiplayer.Users.AIPlayer;
public class MatchScreen : Assets.Scripts.Pool.View.Screen.ControllableCameraViewScreen<MatchCameraController>
{
    /// <summary>
    /// Becomes true only after the match-start slide-in camera animation, and stays true. Until
    /// then HandleMatchInputChanged does not highlight the player; the delayed highlight in
    /// WaitToHighlightPlayerOnMatchStart covers the first turn.
    /// </summary>
    private bool isCameraAboveTable = false;

    protected BallsAdapter ballsAdapter;

    private AimShooterBase shooter1;
    private AimShooterBase shooter2;

    /// <summary>
    /// This is null while input is None, and Update then skips shooter updates.
    /// </summary>
    private AimShooterBase activeShooter;

    private MatchPlayer currentPlayer;

    private PoolPhxPlayback playback;
    private Coroutine playbackCoroutine;
    /// <summary>
    /// This is set by HandlePlayShot and read and cleared by HandlePlayShotCueAnimFinished, so each
    /// shot event drives exactly one playback.
    /// </summary>
    private PlayShotEvent lastPlayShotEvent;

    private TriggerManager triggerManager;

    private MatchCueMediator cueMediator;
    private MatchGUIMediator gui;
    private DialogPopUpMediator giveUpDialog;

    private GameObject aimGuide;

    /// <summary>
    /// Aiming runs at 30 fps. HandlePlayShot raises the rate to 60 for playback, and it drops back
    /// when playback finishes or is stopped.
    /// </summary>
    protected int AIM_FRAMERATE = 30;
    protected int PLAYBACK_FRAMERATE = 60;

    public override void In()
    {
        base.In();

        // This must run before the GUI and the per-frame Update, because Update, the cue mediator
        // and the shooters all rely on ballsAdapter and its cue ball.
        DisplaceBalls();

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.targetFrameRate = AIM_FRAMERATE;
        // This seeds currentPlayer with whoever is on turn, so the start-of-match highlight has a
        // player even before the first MatchInputChangedEvent.
        currentPlayer = Pool.Model.Match.GetUserOnTurn();
        gui = Pool.UI.CreateUI<MatchGUIMediator>();
        Pool.UI.Rails.SetEnable(true);
        Pool.Observer.AddListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
        Pool.Observer.AddListener<AimingStatusEvent>(HandleAimerEvent);
        Pool.Observer.AddListener<PlayShotEvent>(HandlePlayShot);
        Pool.Observer.AddListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
        Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChanged);
        Pool.Observer.AddListener<StopPlaybackEvent>(HandlePlaybackStopped);
        Pool.Observer.AddListener<CameraAnimationDoneEvent>(HandleCameraAnimationDoneEvent);
        Pool.Observer.AddListener<UserCannotAimEvent>(HandleUserCannotAim);
        // Three event types share HandleUserCanAim, and any of them hides the aim guide.
        // MatchInputChangedEvent therefore has two listeners.
        Pool.Observer.AddListener<MatchInputChangedEvent>(HandleUserCanAim);
        Pool.Observer.AddListener<AimingStatusEvent>(HandleUserCanAim);
        Pool.Observer.AddListener<CueBallPlacingEvent>(HandleUserCanAim);

        Pool.Controller.FrameUpdateController.EveryFrame(Update);


        triggerManager = TriggerHelper.CreateManager(new[] { typeof(ClickTrigger) });

        Pool.Sfx.StopSound(SfxType.Music.BackgroundMusic1, 1f);

        Pool.Observer.FireEvent(new ScreenTransitionFinishedEvent(TransitionType.TransitionIn, ScreenTransitionFinishedEvent.ScreenType.Match));
    }

    public override void Out()
    {
        base.Out();

        // The frame callback is removed first, so Update stops before the shooters, cue and balls
        // below are destroyed.
        Pool.Controller.FrameUpdateController.RemoveFrameAction(Update);

        Pool.Model.Physics.StopAimLine(true);
        // The handler ignores its argument, so null works here. It kills any running playback
        // coroutine and restores the aim frame rate.
        HandlePlaybackStopped(null);

        Pool.Observer.RemoveListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
        Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimerEvent);
        Pool.Observer.RemoveListener<PlayShotEvent>(HandlePlayShot);
        Pool.Observer.RemoveListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
        Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChanged);
        Pool.Observer.RemoveListener<StopPlaybackEvent>(HandlePlaybackStopped);
        Pool.Observer.RemoveListener<CameraAnimationDoneEvent>(HandleCameraAnimationDoneEvent);
        Pool.Observer.RemoveListener<UserCannotAimEvent>(HandleUserCannotAim);
        Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleUserCanAim);
        Pool.Observer.RemoveListener<AimingStatusEvent>(HandleUserCanAim);
        Pool.Observer.RemoveListener<CueBallPlacingEvent>(HandleUserCanAim);

        if (cueMediator != null)
        {
            cueMediator.Destroy();
        }
        if (gui != null)
        {
            gui.Destroy();
        }

        if (shooter1 != null)
        {
            shooter1.Destroy();
        }
        if (shooter2 != null)
        {
            shooter2.Destroy();
        }
		if (giveUpDialog != null)
		{
			giveUpDialog.Destroy();
		}

        if (ballsAdapter != null)
        {
            ballsAdapter.Destroy();
        }

        Pool.UI.Rails.ResetRails();
        GameObject.Destroy(triggerManager);

        Pool.UI.Club.SetFogEnabled(true, 1f);

        Pool.Observer.FireEvent(new ScreenTransitionFinishedEvent(TransitionType.TransitionOut, ScreenTransitionFinishedEvent.ScreenType.Match));
    }

    /// <summary>
    /// Only the match-start slide-in matters: it marks the camera as above the table and highlights
    /// the current player 1.5 seconds later.
    /// </summary>
    private void HandleCameraAnimationDoneEvent(CameraAnimationDoneEvent e)
    {
        if (e.AnimationType == CameraAnimationDoneEvent.CameraAnimationType.MatchStartSlideIn)
        {
            isCameraAboveTable = true;
            CoroutineRunner.Instance.RunCoroutine(WaitToHighlightPlayerOnMatchStart(1.5f));
        }
    }

    private void HandleUserCannotAim(UserCannotAimEvent e)
    {
        CreateAimGuide();
    }

    private void HandleUserCanAim(AbstractEvent e)
    {
        HideAimGuide();
    }

    /// <summary>
    /// This works with no playback running: the coroutine is killed only when present, and the
    /// frame rate is reset either way.
    /// </summary>
    private void HandlePlaybackStopped(StopPlaybackEvent e)
    {
        if (playbackCoroutine != null)
        {
            CoroutineManager.Instance.KillCoroutine(playbackCoroutine);
            playbackCoroutine = null;
        }

        Application.targetFrameRate = AIM_FRAMERATE;
    }

    /// <summary>
    /// Player selects shooter1 and the owner, and Opponent selects shooter2 and the opponent. None
    /// clears the active shooter but keeps currentPlayer. The GUI highlight is skipped for None and
    /// before the camera reaches the table.
    /// </summary>
    private void HandleMatchInputChanged(MatchInputChangedEvent e)
    {
        if (e.Input == MatchAppState.MatchInput.Player)
        {
            activeShooter = shooter1;
            currentPlayer = Pool.Model.Match.GetOwner();
        }
        else if (e.Input == MatchAppState.MatchInput.Opponent)
        {
            activeShooter = shooter2;
            currentPlayer = Pool.Model.Match.GetOpponent();
        }
        else
        {
            activeShooter = null;
        }

        if (e.Input != MatchAppState.MatchInput.None && isCameraAboveTable)
        {
            gui.SetActivePlayer(currentPlayer);
        }
    }

    private void HandlePlayShot(PlayShotEvent e)
    {
        Application.targetFrameRate = PLAYBACK_FRAMERATE;
        lastPlayShotEvent = e;

        // The cue animates for currentPlayer. When the animation ends,
        // CueShotAnimationFinishedEvent triggers the actual ball playback.
        cueMediator.Shoot(currentPlayer);
        gui.AimBall.ResetAim();
    }

    protected virtual void HandlePlayShotCueAnimFinished(CueShotAnimationFinishedEvent e)
    {
        ballsAdapter.SetBallShot();

        // The playback is built from the stored shot's frame counts, simulation data and event
        // data, scaled by the physics world scale, and it moves the shared ball transforms.
        playback = new PoolPhxPlayback(BallUtil.BallTransforms, lastPlayShotEvent.ShotData.frameCounts, lastPlayShotEvent.ShotData.simData, lastPlayShotEvent.ShotData.eventData, Pool.Model.Physics.WorldScale());
        // On normal completion this mirrors HandlePlaybackStopped: it drops the coroutine
        // reference and restores the aim frame rate.
        playback.PlaybackFinishedAction += () => {
            playbackCoroutine = null;
            Application.targetFrameRate = AIM_FRAMERATE;
        };
        playbackCoroutine = CoroutineManager.Instance.RunCoroutine(playback.Play());

        lastPlayShotEvent = null;
    }

    /// <summary>
    /// Creates the balls and hands the same cue ball to the cue mediator and both shooters. The
    /// opponent's shooter is AI-driven when the opponent's UserID is an AI id, and remote-driven
    /// otherwise.
    /// </summary>
    private void DisplaceBalls()
    {
        ballsAdapter = new BallsAdapter();
        ballsAdapter.Init();

        cueMediator = Pool.UI.CreateUI<MatchCueMediator>();
        cueMediator.CueBall = ballsAdapter.CueBall;

        shooter1 = new AimShooterOwner();
        shooter1.Init(ballsAdapter.CueBall, Pool.Model.Match.GetOwner());
        if (AIPlayer.IsAI(Pool.Model.Opponent.UserID))
        {
            shooter2 = new AimShooterAI();
        }
        else
        {
            shooter2 = new AimShooterOpponent();
        }
        shooter2.Init(ballsAdapter.CueBall, Pool.Model.Match.GetOpponent());
    }

    private void HandleAimerEvent(AimingStatusEvent e)
    {
        gui.SetAimBallVisibility(e.State == AimingStatusState.Started);
    }

    private void HandleCheckPointIsInUI(PointInUICheckEvent e)
    {
        bool result = gui.GetIsPositionInUiRects(e.Point);
        Pool.Observer.FireEvent(new PointInUiNotifyEvent(result, e.Id, e.PointerId));
    }

    private void Update()
    {
        // Nothing updates until both the match model and the balls exist.
        if (Pool.Model.Match == null || ballsAdapter == null)
        {
            return;
        }

        if (activeShooter != null)
        {
            activeShooter.Update();
        }

        ballsAdapter.Update();
        cueMediator.DoUpdate();
    }

    /// <summary>
    /// Takes the owner's ball numbers by ball type, asks the AI guide for filtered shots and uses
    /// the first one. Its 2D direction (X, Y) maps onto the table plane as (X, 0, Y), and the
    /// rotation is then turned 90 degrees about the vertical axis. For example, direction (1, 0)
    /// gives a look rotation of 90 degrees about Y and a total of 180 degrees. With no shots the
    /// identity rotation is returned.
    /// </summary>
    private Quaternion GetAimGuideDirection()
    {
        List<int> ownerBalls = BallUtil.GetBallsByType(Pool.Model.Match.GetOwner().BallType);
        List<AIShot> shots = Pool.Controller.AIGuide.GetFilteredShots(ownerBalls, 0);

        if (shots.Count > 0)
        {
            Vector3 AIShotAsVector = new Vector3((float)shots[0].Direction.X, 0, (float)shots[0].Direction.Y);
            Quaternion rotation2 = Quaternion.AngleAxis(90, new Vector3(0, 1, 0));
            return Quaternion.LookRotation(AIShotAsVector, new Vector3(0, 1, 0)) * rotation2;
        }
        return Quaternion.identity;
    }

    /// <summary>
    /// Waits, then highlights whoever is on turn, skipping the highlight if no current player is
    /// set.
    /// </summary>
    private IEnumerator WaitToHighlightPlayerOnMatchStart(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        if (currentPlayer != null) // GLW-3401
        {
            gui.SetActivePlayer(currentPlayer);
        }
    }

    /// <summary>
    /// Keeps at most one guide at a time and does nothing when the prefab is missing. The guide is
    /// parented at the cue ball's origin and hidden automatically after 3.5 seconds; HideAimGuide
    /// tolerates it already being gone.
    /// </summary>
    private void CreateAimGuide()
    {
        if (aimGuide != null)
        {
            return;
        }

        GameObject aimGuidePrefab = Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/UI/Tutorial/OnboardingAimMatch");
        if (aimGuidePrefab == null)
        {
            return;
        }

        aimGuide = GameObject.Instantiate(aimGuidePrefab);
        aimGuide.transform.SetParent(ballsAdapter.CueBall.transform);
        aimGuide.transform.localPosition = Vector3.zero;
        aimGuide.transform.rotation = GetAimGuideDirection();

        DelayedActions.WaitFor(3.5f, () =>
        {
            HideAimGuide();
        });
    }

    private void HideAimGuide()
    {
        if (aimGuide == null)
        {
            return;
        }

        GameObject.Destroy(aimGuide);
        aimGuide = null;
    }

    /// <summary>
    /// OK and Back only fire events, and Back is the default button. The dialog itself is destroyed
    /// in Out.
    /// </summary>
    public virtual void ShowGiveUpDialog()
    {
        giveUpDialog = Pool.UI.CreatePopUp<DialogPopUpMediator>();
        giveUpDialog.Header = Pool.Loc.Dialogs.GiveUp.Header();
        giveUpDialog.Message = Pool.Loc.Dialogs.GiveUp.Message();
        giveUpDialog.Buttons = new ButtonProperties[2]
        {
            new ButtonProperties
            {
                Label = Pool.Loc.ButtonOk,
                CallBack = () => {Pool.Observer.FireEvent(new GiveUpButtonOkPressedEvent());}
            },
            new ButtonProperties
            {
                Label = Pool.Loc.ButtonBack,
                CallBack = () => {Pool.Observer.FireEvent(new GiveUpButtonCancelPressedEvent());},
                IsDefault = true
            }
        };
	}

    /// <summary>
    /// The match GUI is disabled while the sync view is shown, and HideSync re-enables it.
    /// </summary>
    public override void ShowSync()
    {
        base.ShowSync();
        gui.SetEnable(false);
    }

    public override void HideSync()
    {
        base.HideSync();
        gui.SetEnable(true);
    }
}
