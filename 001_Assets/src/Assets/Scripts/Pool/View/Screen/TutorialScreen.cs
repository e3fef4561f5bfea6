/*
 * Runs the match view for the tutorial. On In it places the balls, cue and the owner's shooter,
 * creates the tutorial GUI, subscribes to aiming, shot, input and playback events, and registers a
 * per-frame Update; Out removes those listeners and destroys what In created. A shot goes through
 * two steps: PlayShotEvent stores the shot and starts the cue animation, then
 * CueShotAnimationFinishedEvent builds a physics playback from the stored shot data, so these two
 * events must arrive in that order. SetViewState receives each tutorial step from outside and
 * swaps the trainer ball, helper animations and skip popup to match it.
 */
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Application;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Tutorial;
using Assets.Scripts.Pool.Events.UI;
using Assets.Scripts.Pool.Model;
using Assets.Scripts.Pool.Physics;
using Assets.Scripts.Pool.View.Camera;
using Assets.Scripts.Pool.View.GUIs.MatchGui;
using Assets.Scripts.Pool.View.GUIs.Tutorial;
using Assets.Scripts.Pool.View.PopUps.TutorialMatchButtonsPopUp;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Pool.View.Screen
{
    public class TutorialScreen : ControllableCameraViewScreen<BaseMatchCameraController>
    {
        /// <summary>
        /// Seconds to wait before the goal notification appears. The first ExplainingShot waits 3;
        /// every later ExplainingShot, and every ExplainingShot2, waits 2.
        /// </summary>
        private const float GOAL_DELAY_TIME = 2f;
        private const float FIRST_GOAL_DELAY_TIME = 3f;

        /// <summary>
        /// Created once in DisplaceBalls. activeShooter points to it only while the match input is
        /// Shootable.
        /// </summary>
        private AimShooterBase shooter;

        protected BallsAdapter ballsAdapter;
        private AimShooterBase activeShooter;
        private Drarorel.Multiplayer.Matches.MatchPlayer currentPlayer;

        private PoolPhxPlayback playback;
        private Coroutine playbackCoroutine;

        /// <summary>
        /// Set by HandlePlayShot and cleared by HandlePlayShotCueAnimFinished, which reads its
        /// ShotData, so a PlayShotEvent must come before each cue-animation-finished event.
        /// </summary>
        private PlayShotEvent lastPlayShotEvent;
        /// <summary>
        /// Becomes true after the first ExplainingShot, so only that first step uses the longer
        /// delay.
        /// </summary>
        private bool firstGoalDisplayed;
        private TutorialState state;

        #region Mediators

        private MatchCueMediator cueMediator;
        private BaseMatchGUIMediator gui;
        private TutorialMatchButtonsPopUpMediator skipStepDialog;
        private TutorialDialogMediator tutorialDialog;
        private TrainerBallMediator trainerBall;

        #endregion

        private GameObject shotHelperAnimation;
        private GameObject shot2HelperAnimation;

        #region AppFsmViewScreen overrides

        public override void In()
        {
            base.In();

            // Creates ballsAdapter, cueMediator and shooter before the Update registration below
            // starts using them every frame.
            DisplaceBalls();

            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // The owner passed later to cueMediator.Shoot for every shot.
            currentPlayer = Pool.Model.Match.GetOwner();

            gui = Pool.UI.CreateUI<TutorialMatchGUIMediator>();

            RailsMediator railsMediator = Pool.UI.Rails;
            railsMediator.SetEnable(true);

            // AimingStatusEvent has two listeners: HandleAimerEvent toggles the aim ball in the
            // GUI, and HandleAimingStatus toggles the helper visuals.
            Pool.Observer.AddListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
            Pool.Observer.AddListener<AimingStatusEvent>(HandleAimerEvent);
            Pool.Observer.AddListener<PlayShotEvent>(HandlePlayShot);
            Pool.Observer.AddListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
            Pool.Observer.AddListener<MatchInputChangedEvent>(HandleMatchInputChanged);
            Pool.Observer.AddListener<StopPlaybackEvent>(HandlePlaybackStopped);
            Pool.Observer.AddListener<AimingStatusEvent>(HandleAimingStatus);

            // Update then runs every frame until Out removes it.
            Pool.Controller.FrameUpdateController.EveryFrame(Update);

            Pool.UI.Club.SetFogEnabled(false);

            Pool.Observer.FireEvent(new ScreenTransitionFinishedEvent(TransitionType.TransitionIn, ScreenTransitionFinishedEvent.ScreenType.Match));
        }

        public override void Out()
        {
            base.Out();

            // The frame action is removed before the mediators below are destroyed, so Update
            // stops touching them.
            Pool.Controller.FrameUpdateController.RemoveFrameAction(Update);
            Pool.Model.Physics.StopAimLine();

            Pool.Observer.RemoveListener<PointInUICheckEvent>(HandleCheckPointIsInUI);
            Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimerEvent);
            Pool.Observer.RemoveListener<PlayShotEvent>(HandlePlayShot);
            Pool.Observer.RemoveListener<CueShotAnimationFinishedEvent>(HandlePlayShotCueAnimFinished);
            Pool.Observer.RemoveListener<MatchInputChangedEvent>(HandleMatchInputChanged);
            Pool.Observer.RemoveListener<StopPlaybackEvent>(HandlePlaybackStopped);
            Pool.Observer.RemoveListener<AimingStatusEvent>(HandleAimingStatus);

            // Each object is destroyed only if it was created. The references are not cleared
            // here.
            if (skipStepDialog != null)
            {
                skipStepDialog.Destroy();
            }
            if (cueMediator != null)
            {
                cueMediator.Destroy();
            }
            if (gui != null)
            {
                gui.Destroy();
            }
            if (shooter != null)
            {
                shooter.Destroy();
            }
            if (ballsAdapter != null)
            {
                ballsAdapter.Destroy();
            }
            if (trainerBall != null)
            {
                trainerBall.Destroy();
            }

            Pool.UI.Club.SetFogEnabled(true);

            // Leaving the screen is reported as the end of a match.
            Pool.Observer.FireEvent(new MatchEndEvent());
        }

        #endregion

        /// <summary>
        /// Removes the previous step's trainer ball and helper animations before building the ones
        /// for the new step. States not handled in the switch below are left with none of them.
        /// </summary>
        public void SetViewState(TutorialState newState)
        {
            state = newState;

            if (trainerBall != null)
            {
                trainerBall.Destroy();
            }

            if (shotHelperAnimation != null)
                UnityEngine.Object.Destroy(shotHelperAnimation);

            if (shot2HelperAnimation != null)
                UnityEngine.Object.Destroy(shot2HelperAnimation);

            switch (newState)
            {
                case TutorialState.ExplainingShot:
                    trainerBall = Pool.UI.CreateUI<TrainerBallMediator>();
                    trainerBall.SetBallSpeech(TrainerBallMediator.BallSpeech.TutorialGuideA);

                    Pool.Observer.FireEvent(new TutorialStepStartedEvent());

                    // For example, the first ExplainingShot waits FIRST_GOAL_DELAY_TIME (3s); any
                    // later one waits GOAL_DELAY_TIME (2s).
                    float delayTime = firstGoalDisplayed ? GOAL_DELAY_TIME : FIRST_GOAL_DELAY_TIME;
                    DelayedActions.WaitFor(delayTime, () => 
                    {
                        // Skips the notification if the step changed during the delay.
                        if (state == TutorialState.ExplainingShot) 
                        {
                            Pool.Notifications.Show(new MatchOnboardData { InfoType = MatchOnboardData.InformationType.TutorialGoalA });
                        }
                    });
                    firstGoalDisplayed = true;

                    shotHelperAnimation = UnityEngine.Object.Instantiate(Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/UI/Tutorial/OnboardingAimSimple"));
                    // Parented to the cue ball at local zero, so the helper follows the cue ball
                    // as it moves.
                    shotHelperAnimation.transform.SetParent(ballsAdapter.CueBall.transform);
                    shotHelperAnimation.transform.localPosition = Vector3.zero;
                    shotHelperAnimation.AddComponent<NoRotation>();

                    break;
                case TutorialState.ExplainingShot2:
                    trainerBall = Pool.UI.CreateUI<TrainerBallMediator>();
                    trainerBall.SetBallSpeech(TrainerBallMediator.BallSpeech.TutorialGuideB);

                    Pool.Observer.FireEvent(new TutorialStepStartedEvent());

                    DelayedActions.WaitFor(GOAL_DELAY_TIME, () =>
                    {
                        if (state == TutorialState.ExplainingShot2)
                        {
                            Pool.Notifications.Show(new MatchOnboardData { InfoType = MatchOnboardData.InformationType.TutorialGoalB });
                        }
                    });

                    shot2HelperAnimation = UnityEngine.Object.Instantiate(Pool.Assets.GetPrefabByPath<GameObject>("Prefabs/UI/Tutorial/OnboardingAimAndShot"));
                    shot2HelperAnimation.transform.SetParent(ballsAdapter.CueBall.transform);
                    shot2HelperAnimation.transform.localPosition = Vector3.zero;
                    shot2HelperAnimation.AddComponent<NoRotation>();

                    break;
            }

            // Only ShotSkip and Shot2Skip show the skip popup. Any other state destroys an
            // existing one.
            if ((newState == TutorialState.ShotSkip) || (newState == TutorialState.Shot2Skip))
            {
                skipStepDialog = Pool.UI.CreatePopUp<TutorialMatchButtonsPopUpMediator>();
            }
            else
            {
                if (skipStepDialog != null)
                {
                    skipStepDialog.Destroy();
                }
            }
        }

        /// <summary>
        /// Hides the helpers and trainer ball while aiming is in any state other than Finished, and
        /// shows them again when it finishes.
        /// </summary>
        private void HandleAimingStatus(AimingStatusEvent e)
        {
            if (e.State == AimingStatusState.Finished)
            {
                if (shotHelperAnimation != null)
                    shotHelperAnimation.SetActive(true);

                if (shot2HelperAnimation != null)
                    shot2HelperAnimation.SetActive(true);

                if (trainerBall != null)
                    trainerBall.SetEnable(true);
            }
            else
            {
                if (shotHelperAnimation != null)
                    shotHelperAnimation.SetActive(false);

                if (shot2HelperAnimation != null)
                    shot2HelperAnimation.SetActive(false);

                if (trainerBall != null)
                    trainerBall.SetEnable(false);
            }
        }

        private void HandlePlaybackStopped(StopPlaybackEvent e)
        {
            // playbackCoroutine is null when no playback is running, so a stop event received then
            // does nothing.
            if (playbackCoroutine != null)
            {
                Drarorel.ClientSDK.Core.SingletonMono<Drarorel.ClientSDK.Core.CoroutineManager>.Instance.KillCoroutine(playbackCoroutine);
                playbackCoroutine = null;
            }
        }

        private void HandleMatchInputChanged(MatchInputChangedEvent e)
        {
            // Any input other than Shootable sets activeShooter to null, which stops shooter
            // updates in Update.
            activeShooter = e.Input == MatchInput.Shootable ? shooter : null;
        }

        private void HandlePlayShot(PlayShotEvent e)
        {
            lastPlayShotEvent = e;

            // This only starts the cue animation. Ball movement starts later in
            // HandlePlayShotCueAnimFinished.
            cueMediator.Shoot(currentPlayer);
            gui.AimBall.ResetAim();
        }

        protected virtual void HandlePlayShotCueAnimFinished(CueShotAnimationFinishedEvent e)
        {
            ballsAdapter.SetBallShot();

            // Replays the precomputed shot (frame counts, simulation data and event data) onto the
            // ball transforms, scaled by the physics world scale.
            playback = new PoolPhxPlayback(BallUtil.BallTransforms, lastPlayShotEvent.ShotData.frameCounts,
                                                lastPlayShotEvent.ShotData.simData, lastPlayShotEvent.ShotData.eventData, Pool.Model.Physics.WorldScale());
            // Clearing the handle when playback finishes keeps HandlePlaybackStopped from killing
            // a coroutine that has already ended.
            playback.PlaybackFinishedAction += () => { playbackCoroutine = null; };
            playbackCoroutine = Drarorel.ClientSDK.Core.SingletonMono<Drarorel.ClientSDK.Core.CoroutineManager>.Instance.RunCoroutine(playback.Play());

            lastPlayShotEvent = null;
        }

        private void DisplaceBalls()
        {
            ballsAdapter = new BallsAdapter();
            ballsAdapter.Init();

            // Cues
            cueMediator = Pool.UI.CreateUI<MatchCueMediator>();
            cueMediator.CueBall = ballsAdapter.CueBall;
            // Only the owner's cue is used in the tutorial.
            cueMediator.OpponentCueEnabled = false;

            // Aiming
            shooter = new AimShooterOwner();
            // The shooter aims the cue ball on behalf of the match owner.
            shooter.Init(ballsAdapter.CueBall, Pool.Model.Match.GetOwner());

            activeShooter = shooter;
        }

        private void HandleAimerEvent(AimingStatusEvent e)
        {
            // The aim ball is visible only while aiming is Started.
            gui.SetAimBallVisibility(e.State == AimingStatusState.Started);
        }

        private void HandleCheckPointIsInUI(PointInUICheckEvent e)
        {
            // Answers the UI hit-test request, echoing the request's Id and PointerId so the
            // caller can match the reply.
            var isInUi = gui.GetIsPositionInUiRects(e.Point);
            Pool.Observer.FireEvent(new PointInUiNotifyEvent(isInUi, e.Id, e.PointerId));
        }

        private void Update()
        {
            // Guards frames that run before DisplaceBalls has created the balls.
            if (ballsAdapter == null)
                return;

            ballsAdapter.Update();
            cueMediator.DoUpdate();
            if (activeShooter != null)
            {
                activeShooter.Update();
            }
        }
    }
}
