/*
 * Runs tutorial shots locally instead of through a server. A shot request moves the state machine
 * into playback for the current shot. Physics then runs on a worker, and its result returns to the
 * main thread to be played and checked. A coloured ball pocketed with no collision involving ball
 * 8 passes the step; otherwise the step fails and playback stops after three seconds. On a pass, a
 * temporary listener waits for the first coloured-ball pocket during playback, shows a success
 * notice and stops playback after two seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Assets.Scripts.Pool.Controller.AppFsm.TutorialState;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Defs;
using Drarorel.Threading;
using static Drarorel.Core.ApplicationFrameworkCore;
using ShotData = Drarorel.Physics.Framework.ShotData;
using Drarorel.Physics.Framework;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Rooms.Messages;
using Assets.Scripts.Utils;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Tutorial
{
    using Events;
    using Events.Tutorial;

    class TutorialShotRequestEventProcessor: SingleEventProcessor<SendShotRequestCtrlEvent>
    {
        private TutorialFsm fsm;
        private Action onSuccessfulShot;

        public TutorialShotRequestEventProcessor(TutorialFsm fsm, Action onSuccessfulShot) : base()
        {
            this.fsm = fsm;
            this.onSuccessfulShot = onSuccessfulShot;
        }

        public override void ProcessEvent(SendShotRequestCtrlEvent e)
        {
            Debug.Log("<color=aqua>Sending shot start data: " + e.Data + "</color>");

            // Any state other than ExplainingShot is treated as the second shot.
            if (fsm.State == TutorialState.ExplainingShot)
                fsm.ChangeState(TutorialState.ShotPlayback);
            else
                fsm.ChangeState(TutorialState.Shot2Playback);

            ComputeShot(e.Data, ProcessShot);
        }

        private void ComputeShot(ShotStartData shotStartData, Action<ShotData> onComputationFinished)
        {
            // Physics runs on a worker; MainThreadEnqueue hands the result back so ProcessShot and
            // everything it fires run on the main thread.
            WorkerFactory.Enqueue("shoot", new Action<ShotStartData>((data)=>
            {
                ShotData shotData = Pool.Model.Physics.Shoot(data);

                DispatcherX.MainThreadEnqueue(delegate
                {
                    onComputationFinished(shotData);

                });
            }), shotStartData);

        }

        private void ProcessShot(ShotData shotData)
        {
            Pool.Observer.FireEvent(new PlayShotEvent(shotData));
            CheckRules(shotData);
        }

        private void CheckRules(ShotData shotData)
        {
            bool workedOut = false;
            bool someColouredBallPocketed = false;
            bool pocketedRedBall = false;
            List<Drarorel.Multiplayer.Simulation.Ball> pocketedBalls = new List<Drarorel.Multiplayer.Simulation.Ball>();
               
            foreach (EventData e in shotData.eventData)
            {
                if (e.EventType == ShotEventType.BALL_POCKETED)
                {
                    if (e.BallId == 0)
                        workedOut = true;
                    // Balls 0 and 8 never count as coloured. Example: ball 3 pocketed with no
                    // collision touching ball 8 passes; the same shot with any ball-8 collision
                    // fails.
                    if (e.BallId != 0 && e.BallId != 8)
                        someColouredBallPocketed = true;
                    // Every pocketed ball, including 0 and 8, is marked pocketed for the owner in
                    // the model.
                    Pool.Model.Match.Balls[e.BallId].Pocket(0, Pool.Model.Owner.UserID);
                    pocketedBalls.Add(Pool.Model.Match.Balls[e.BallId]);
                }
                else if (e.EventType == ShotEventType.COLLISION)
                {
                    if (e.BallId == 8 || e.PairId == 8)
                        pocketedRedBall = true;
                }
            }

            if (pocketedBalls.Count > 0)
                Pool.Observer.FireEvent(new AssignedRailToPocketedBall(pocketedBalls));

            if (someColouredBallPocketed && !pocketedRedBall)
            {
                // The listener is added before the pass is dispatched and removes itself once a
                // coloured-ball event arrives.
                Pool.Observer.AddListener<BallPocketedEvent>(HandleBallPocketed);
                Pool.Controller.EventRouter.DispatchEvent(new PassedTutorialStepCtrlEvent());
                // The success callback is optional and may be null.
                if(onSuccessfulShot != null)
                    onSuccessfulShot();
            }
            else
            {
                Pool.Controller.EventRouter.DispatchEvent(new FailedTutorialStepCtrlEvent());

                DelayedActions.WaitFor(3f, () => Pool.Observer.FireEvent(new StopPlaybackEvent()));
            }
        }

        private void HandleBallPocketed(BallPocketedEvent e)
        {
            if (e.BallNum == 0 || e.BallNum == 8)
                return;

            Pool.Observer.RemoveListener<BallPocketedEvent>(HandleBallPocketed);

            // ShotPlayback selects the first-shot notice; any other state selects the second.
            var infoType = (fsm.State == TutorialState.ShotPlayback)
                ? MatchOnboardData.InformationType.TutorialASuccess
                : MatchOnboardData.InformationType.TutorialBSuccess;

            Pool.Notifications.Show(new MatchOnboardData()
            {
                InfoType = infoType
            });

            DelayedActions.WaitFor(2f, () => Pool.Observer.FireEvent(new StopPlaybackEvent()));
        }
    }
}
