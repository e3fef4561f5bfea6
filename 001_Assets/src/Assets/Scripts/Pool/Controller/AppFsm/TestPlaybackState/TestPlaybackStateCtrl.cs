/*
 * Runs a sandbox state that plays pool shots, computed locally, on a fake two-player match. The
 * constructor builds the match and places balls 0 and 8, and TransitionIn shows the screen and
 * asks for cue ball placement. A PlayerShotEvent goes through the EventRouter as a
 * SendShotRequestCtrlEvent, and a finished cue placement goes as a MoveBallRequestCtrlEvent.
 * IsShotAnimPlaying is set when a shot starts playing. It is cleared when the balls stop or
 * playback is stopped, and queued events are processed at that point. Pressing R resets the balls
 * at any time.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.ServerEventInterpret;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Sandbox;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Sandbox.TestPlayback;
using Assets.Scripts.Utils;
using Drarorel.Collections;
using Drarorel.Multiplayer.Client.Definitions;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Maths;
using Drarorel.Utilities;
using UnityEngine;
using Random = Drarorel.Utilities.RandomUtil;

namespace Assets.Scripts.Pool.Controller.AppFsm.TestPlaybackState
{
    public class TestPlaybackStateCtrl : DeferringStateCtrl<TestPlaybackScreen>
    {
        /// <summary>
        /// Last value given through ActiveInput; the setter compares against it so that
        /// MatchInputChangedEvent is fired only on a real change.
        /// </summary>
        private MatchInput activeInput;

        public TestPlaybackStateCtrl()
        {
            eventPreprocessors = new List<Controller.ServerEventPreProcessor.AbstractControllerEventPreprocessor>();

            // The fake match must exist before TransitionIn, because the screen's In reads the
            // match owner and the physics needs ball positions before the first shot.
            InitializeFakeMatch();

            Pool.Model.MatchAnaliticsData.TutorialStartTime = DateTime.Now;
        }
        private MatchInput ActiveInput
        {
            set
            {
                MatchInput oldInput = activeInput;
                activeInput = value;
                if (oldInput != activeInput)
                {
                    HandleInputChanged(oldInput, activeInput);
                }
            }
        }

        protected override void RegisterViewEventHandlers()
        {
            base.RegisterViewEventHandlers();



            // This is the room PlayShotEvent that TestSendShotRequestEventProcessor fires once a
            // shot has been computed.
            Pool.Observer.AddListener<Assets.Scripts.Pool.Events.Platform.Room.PlayShotEvent>(HandlePlayShot);
            Pool.Observer.AddListener<PlayerShotEvent>(HandlePlayerShot);
            // Both the natural end of ball motion and a forced stop end playback, so either one
            // clears the flag and releases queued events.
            Pool.Observer.AddListener<BallsStoppedMovingEvent>(HandlePlaybackFinished);
            Pool.Observer.AddListener<StopPlaybackEvent>(HandlePlaybackFinished);
            Pool.Observer.AddListener<CueBallPlacingEvent>(HandlePlayerMovedBall);
        }

        protected override void UnregisterViewEventHandlers()
        {
            base.UnregisterViewEventHandlers();

            Pool.Observer.RemoveListener<Assets.Scripts.Pool.Events.Platform.Room.PlayShotEvent>(HandlePlayShot);
            Pool.Observer.RemoveListener<PlayerShotEvent>(HandlePlayerShot);
            Pool.Observer.RemoveListener<BallsStoppedMovingEvent>(HandlePlaybackFinished);
            Pool.Observer.RemoveListener<StopPlaybackEvent>(HandlePlaybackFinished);
            Pool.Observer.RemoveListener<CueBallPlacingEvent>(HandlePlayerMovedBall);
        }

        protected override void InitProcessors()
        {
            base.InitProcessors();
            // Shot requests, tutorial step resets and ball move requests are handled by these
            // processors, which are added on top of the base ones.
            eventProcessors.Add(new TestSendShotRequestEventProcessor());
            eventProcessors.Add(new ResetTutorialStepEventProcessor());
            eventProcessors.Add(new BaseMoveBallRequestEventProcessor());
        }

        public override void TransitionIn()
        {
            screen.In();
            TransitionInFinished();

            Pool.Observer.FireEvent(new PlaceCueBallEvent());
            // Polled every frame so R resets the table at any moment, even mid-playback, since
            // ResetBalls stops playback first.
            Pool.Controller.FrameUpdateController.EveryFrame(() =>
            {
                if (Input.GetKeyDown(KeyCode.R))
                {
                    ResetBalls();
                }
            });
        }

        public override void TransitionOut()
        {
            screen.Out();
            TransitionOutFinished();
        }

        private void ResetBalls()
        {
            // Stopping first lets the screen kill any running playback coroutine and clears
            // IsShotAnimPlaying before the positions are overwritten.
            Pool.Observer.FireEvent(new StopPlaybackEvent());

            Pool.Model.Match.Balls[0].Set(1050, 190);
            Pool.Model.Match.Balls[0].Return();

            // Ball 8 gets a random position, with x drawn from -7000 to 7000 and y from -3000 to
            // 3000, so each reset gives a different layout.
            Pool.Model.Match.Balls[8].Set(Random.NextInt32(-7000, 7000), Random.NextInt32(-3000, 3000));
            Pool.Model.Match.Balls[8].Return();


            // Physics is re-initialised from the updated ball array so the next Shoot starts from
            // these positions.
            Pool.Model.Physics.ReInit(Pool.Model.Match.Balls);

            Pool.Observer.FireEvent(new BallPositionsForcedEvent());

            Transform[] transforms = BallUtil.BallTransforms;
            // The camera zoom is skipped while BallUtil.BallTransforms is null, so ResetBalls can
            // run even when no ball transforms are available.
            if (transforms != null)
                Pool.Observer.FireEvent(new TableCamZoomInEvent(BallUtil.BallTransforms[0].position, 3f));

            // Placement is requested again after every reset, as it is in TransitionIn.
            Pool.Observer.FireEvent(new PlaceCueBallEvent());
        }

        private void HandlePlayShot(Assets.Scripts.Pool.Events.Platform.Room.PlayShotEvent e)
        {
            Pool.Model.IsShotAnimPlaying = true;
        }

        private void HandlePlayerShot(PlayerShotEvent e)
        {
            // The shot is not played here: it goes through the EventRouter to
            // TestSendShotRequestEventProcessor, which computes it and fires the room
            // PlayShotEvent back.
            Pool.Controller.EventRouter.DispatchEvent(new SendShotRequestCtrlEvent(e.ShotStartData));
        }

        private void HandleInputChanged(MatchInput oldInput, MatchInput newInput)
        {
            Pool.Observer.FireEvent(new MatchInputChangedEvent(newInput));
        }

        private void HandlePlaybackFinished(AbstractEvent e)
        {
            Pool.Model.IsShotAnimPlaying = false;

            // Queued events are released only once playback has ended.
            ProcessQueuedEvents();
        }
        private void HandlePlayerMovedBall(CueBallPlacingEvent e)
        {
            // Generate and send request
            if (e.Status == CueBallPlacingStatus.Finished)
            {
                // View x and z are scaled to integer world units and truncated toward zero; with a
                // scale of 1000, x = 1.2345 gives 1234, and x = -0.0009 gives 0.
                Vector2i worldPos = new Vector2i(
                    (int)(e.Position.x * Pool.Model.Physics.WorldScale()),
                    (int)(e.Position.z * Pool.Model.Physics.WorldScale()));

                // Sent only when placing has finished, and marked as not temporary.
                Pool.Controller.EventRouter.DispatchEvent(new MoveBallRequestCtrlEvent(worldPos, temporary: false));
            }
        }

        private bool IsPhxPlaybackInProgress()
        {
            return Pool.Model.IsShotAnimPlaying;
        }
        private void InitializeFakeMatch()
        {
            // A match with the default game type and an empty id, stored in the shared model so
            // the screen and physics read it like any match.
            Pool.Model.Match = new Drarorel.Multiplayer.Matches.Match(default(GameType), string.Empty);

            MatchPlayer firstPlayer = new MatchPlayer();
            firstPlayer.UserID = Pool.Model.Owner.UserID;
            firstPlayer.Cue = Pool.Model.Owner.ActiveCue;
            // GetAllItems()[0] requires at least one stage definition to exist.
            firstPlayer.StageID = Pool.Defs.Stages.GetAllItems()[0].ID;

            MatchPlayer secondPlayer = new MatchPlayer();
            secondPlayer.UserID = 0;
            secondPlayer.Cue = Pool.Model.Owner.ActiveCue;
            secondPlayer.StageID = Pool.Defs.Stages.GetAllItems()[0].ID;

            Pool.Model.Match.Players = new Collection<MatchPlayer>
            {
                firstPlayer,
                secondPlayer
            };

            Pool.Model.Match.ShotCount = 1;

            for (int i = 0; i < Pool.Model.Match.Balls.Length; ++i)
            {
                // Every ball is passed through Pocket, and ResetBalls below then sets and returns
                // balls 0 and 8 only.
                Pool.Model.Match.Balls[i].Pocket(0, firstPlayer.UserID);
            }

            // Init sets up physics for the first time; ResetBalls then calls ReInit after moving
            // the balls.
            Pool.Model.Physics.Init(Pool.Model.Match.Balls);
            ResetBalls();
        }
    }
}
