/*
 * Screen for the playback sandbox that shows the balls, cue, rails and tutorial match GUI and
 * animates computed shots. In creates the ball adapter, cue and shooter, registers listeners and a
 * per-frame Update, and Out undoes them. A PlayShotEvent stores the shot and starts the cue
 * animation. When CueShotAnimationFinishedEvent arrives, the stored shot data drives a
 * PoolPhxPlayback coroutine over the ball transforms. A StopPlaybackEvent kills that coroutine,
 * and MatchInputChangedEvent decides whether the shooter is updated.
 */
using System;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Pool.View.Screen;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using UnityEngine;
using Random = Drarorel.Utilities.RandomUtil;
using Assets.Scripts.Pool.View.GUIs.MatchGui;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Platform.Room;
namespace Assets.Scripts.Sandbox.TestPlayback
{
    using Pool = Assets.Scripts.Pool.Pool;

    public class TestPlaybackScreen : ControllableCameraViewScreen<MatchCameraController>
    {
        /// <summary>
        /// Null until In runs DisplaceBalls; Update returns early while it is null.
        /// </summary>
        protected BallsAdapter ballsAdapter;
        private AimShooterBase shooter;
        /// <summary>
        /// Either shooter or null; Update drives the shooter only through this field, so null stops
        /// shooter updates.
        /// </summary>
        private AimShooterBase activeShooter;
        private MatchPlayer currentPlayer;
        private PoolPhxPlayback playback;
        /// <summary>
        /// Handle of the running playback, or null when none runs; it is cleared by the playback's
        /// finish action or by a stop.
        /// </summary>
        private Coroutine playbackCoroutine;
        /// <summary>
        /// Shot kept between PlayShotEvent and the end of the cue animation, then cleared.
        /// </summary>
        private PlayShotEvent lastPlayShotEvent;
        private MatchCueMediator cueMediator;
        private BaseMatchGUIMediator gui;

        public override void In()
        {
            base.In();

            // DisplaceBalls sets cueMediator and shooter, which Update and HandlePlayShot depend
            // on.
            DisplaceBalls();

            // Keeps the device display awake while this screen is shown.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            currentPlayer = Pool.Model.Match.GetOwner();
            gui = Pool.UI.CreateUI<Assets.Scripts.Pool.View.GUIs.MatchGui.TutorialMatchGUIMediator>();

            RailsMediator rail = Pool.UI.Rails;
            rail.SetEnable(true);

            Pool.Observer.AddListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
            Pool.Observer.AddListener<AimingStatusEvent>(HandleAimerEvent);
            Pool.Observer.AddListener<PlayShotEvent>(HandlePlayShot);
            Pool.Observer.AddListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
            Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChanged);
            Pool.Observer.AddListener<StopPlaybackEvent>(HandlePlaybackStopped);
            // Update is passed as a method group both here and to RemoveFrameAction in Out; such
            // delegates compare equal, so Out removes this registration.
            Pool.Controller.FrameUpdateController.EveryFrame(Update);

            Pool.Observer.FireEvent(new ScreenTransitionFinishedEvent(Assets.Scripts.Pool.Controller.AppFsm.TransitionType.TransitionIn, ScreenTransitionFinishedEvent.ScreenType.Match));
        }

        public override void Out()
        {
            base.Out();

            Pool.Controller.FrameUpdateController.RemoveFrameAction(Update);
            Pool.Model.Physics.StopAimLine();

            Pool.Observer.RemoveListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
            Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimerEvent);
            Pool.Observer.RemoveListener<PlayShotEvent>(HandlePlayShot);
            Pool.Observer.RemoveListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
            Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChanged);
            Pool.Observer.RemoveListener<StopPlaybackEvent>(HandlePlaybackStopped);

            // Each view object is destroyed only if it was created.
            if (cueMediator != null) cueMediator.Destroy();
            if (gui != null) gui.Destroy();
            if (shooter != null) shooter.Destroy();
            if (ballsAdapter != null) ballsAdapter.Destroy();

            // MatchEndEvent is fired after every listener and view object of this screen has been
            // torn down.
            Pool.Observer.FireEvent(new MatchEndEvent());
        }

        private void HandlePlaybackStopped(StopPlaybackEvent e)
        {
            if (playbackCoroutine != null)
            {
                // playbackCoroutine is cleared here as well as in the finish action, so a second
                // stop does nothing.
                Drarorel.ClientSDK.Core.SingletonMono<Drarorel.ClientSDK.Core.CoroutineManager>.Instance.KillCoroutine(playbackCoroutine);
                playbackCoroutine = null;
            }
        }

        private void HandleMatchInputChanged(MatchInputChangedEvent e)
        {
            // Only NormalRules input enables the shooter; any other input leaves activeShooter
            // null, so Update skips it.
            activeShooter = e.Input == Assets.Scripts.Pool.Controller.AppFsm.MatchAppState.MatchInput.NormalRules ? shooter : null;
        }

        private void HandlePlayShot(PlayShotEvent e)
        {
            // The shot is kept until the cue animation ends, because playback starts only then.
            lastPlayShotEvent = e;
            cueMediator.Shoot(currentPlayer);
            gui.AimBall.ResetAim();
        }

        protected virtual void HandlePlayShotCueAnimFinished(CueShotAnimationFinishedEvent e)
        {
            // Requires a PlayShotEvent beforehand, since the playback below reads
            // lastPlayShotEvent.
            ballsAdapter.SetBallShot();

            // Frame counts, simulation data and event data from the stored shot are applied to the
            // ball transforms, scaled by the physics WorldScale.
            playback = new PoolPhxPlayback(
                BallUtil.BallTransforms,
                lastPlayShotEvent.ShotData.frameCounts,
                lastPlayShotEvent.ShotData.simData,
                lastPlayShotEvent.ShotData.eventData,
                Pool.Model.Physics.WorldScale());

            playback.PlaybackFinishedAction += () =>
            {
                playbackCoroutine = null;
            };

            playbackCoroutine = Drarorel.ClientSDK.Core.SingletonMono<Drarorel.ClientSDK.Core.CoroutineManager>.Instance.RunCoroutine(playback.Play());
            // Cleared once the shot has been handed to the playback.
            lastPlayShotEvent = null;
        }

        private void DisplaceBalls()
        {
            ballsAdapter = new BallsAdapter();
            ballsAdapter.Init();

            cueMediator = Pool.UI.CreateUI<MatchCueMediator>();
            cueMediator.CueBall = ballsAdapter.CueBall;
            cueMediator.OpponentCueEnabled = false;

            shooter = new AimShooterOwner();
            // The cue and the shooter share the adapter's cue ball, and the shooter is tied to the
            // match owner.
            shooter.Init(ballsAdapter.CueBall, Pool.Model.Match.GetOwner());
            activeShooter = shooter;
        }

        private void HandleAimerEvent(AimingStatusEvent e)
        {
            gui.SetAimBallVisibility(e.State == AimingStatusState.Started);
        }

        private void HandleCheckPointIsInUI(PointInUICheckEvent e)
        {
            // The reply carries the request's Id and PointerId so the asker can match it to its
            // own check.
            bool isInUi = gui.GetIsPositionInUiRects(e.Point);
            Pool.Observer.FireEvent(new PointInUiNotifyEvent(isInUi, e.Id, e.PointerId));
        }

        private void Update()
        {
            // Frames that arrive before DisplaceBalls has run do nothing.
            if (ballsAdapter == null)
                return;

            ballsAdapter.Update();
            cueMediator.DoUpdate();
            if (activeShooter != null)
                activeShooter.Update();
        }
    }
}
