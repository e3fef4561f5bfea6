/*
 * Turns a local shot request into a server message. ProcessEvent first reports the shot start to
 * the room and moves the FSM to PlayerShotStarted or OpponentShotStarted. It then runs the physics
 * on a worker named "shoot" and returns to the main thread through the dispatcher to call
 * ProcessShot. ProcessShot drops results when the FSM no longer matches the expected started
 * state. Otherwise it sends the final positions and frame count, plays the shot unless a sync is
 * running, and advances the FSM to PlayerShot or OpponentShot.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Pool.Physics;
using Drarorel.Multiplayer.Users;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Physics.Framework;
using Drarorel.Threading;
using Drarorel.Multiplayer.Maths;
using Drarorel.Core;
using Assets.Scripts.Utils;
using ShotData = Drarorel.Physics.Framework.ShotData;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class SendShotRequestEventProcessor : SingleEventProcessor<SendShotRequestCtrlEvent>
    {
        private MatchSyncController syncController;
        private MatchFsm fsm;

        public SendShotRequestEventProcessor(MatchFsm fsm, MatchSyncController syncController)
        {
            this.syncController = syncController;
            this.fsm = fsm;
        }

        public override void ProcessEvent(SendShotRequestCtrlEvent e)
        {
            // Must run first: the FSM state it sets is what ProcessShot checks once the simulation
            // returns.
            ProcessShotStart(e.Data);

            ComputeShot(e.Data, ProcessShot);
        }

        /// <summary>
        /// The else branch covers any on-turn user other than the owner. The turn timer stops once
        /// the shot start has been sent.
        /// </summary>
        private void ProcessShotStart(ShotStartData shotStartData)
        {
            Pool.Model.MatchAnaliticsData.ShotStart = DateTime.Now;
            Pool.Service.Platform.Context.RoomManager.SendShotStart(shotStartData);

            if (Pool.Model.Match.GetUserOnTurn().UserID == Pool.Model.Owner.UserID)
            {
                fsm.ChangeState(MatchState.PlayerShotStarted, MatchImpulse.ShotSend);
            }
            else
            {
                fsm.ChangeState(MatchState.OpponentShotStarted, MatchImpulse.ShotSend);
            }

            Pool.Model.TurnModel.StopTime();
        }

        private void ComputeShot(ShotStartData shotStartData, Action<ShotData> onComputationFinished)
        {
            // Physics.Shoot runs off the main thread. The callback is queued back onto the main
            // thread, so ProcessShot touches the model and FSM only there.
            WorkerFactory.Enqueue("shoot", new Action<ShotStartData>((data) => {
                var shotData = Pool.Model.Physics.Shoot(data);
                ApplicationFrameworkCore.DispatcherX.MainThreadEnqueue(() =>
                {
                    onComputationFinished(shotData);
                });
            }), shotStartData);
        }
			
        private void ProcessShot(ShotData shotData)
        {
            Pool.Model.MatchAnaliticsData.PhxComputed = DateTime.Now;

            if (Pool.Model.Match.GetUserOnTurn().UserID == Pool.Model.Owner.UserID && fsm.State != MatchState.PlayerShotStarted)
            {
                // ai is answering stopturn request
                return;
            }

            if (Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Match.GetUserOnTurn().UserID) && fsm.State != MatchState.OpponentShotStarted )
            {
                // owner is sending shot with a delay and an ai has also shot somehow
                return;
            }

            // frameCounts holds each ball's frame count, and simData holds all frames back to
            // back. The running total minus one is each ball's last frame. Example: counts [3, 5]
            // put ball 0 at simData[2] and ball 1 at simData[7], and give maxFrames 5.
            var finalPositions = new Vector2i[shotData.frameCounts.Length];
            var totalShotFrames = 0;
            var maxFrames = 0;

            for (int i = 0; i < finalPositions.Length; i++)
            {
                totalShotFrames += shotData.frameCounts[i];
                maxFrames = Math.Max(maxFrames, shotData.frameCounts[i]);

                var ball = shotData.simData[totalShotFrames - 1];
                finalPositions[i] = ball.Transform.Position;
            }

            var data = new Drarorel.Multiplayer.Rooms.Messages.ShotData
            {
                EventData = shotData.eventData,
                FinalPositions = finalPositions,
                AnimationFrameCount = maxFrames,
                DeviceFrameRate = Pool.Model.Physics.FramesPerSecond
            };

            Pool.Service.Platform.Context.RoomManager.SendShot(data);

            // During a sync the shot is still sent and the FSM still advances; only local playback
            // is skipped.
            if (!syncController.IsSyncInProgress)
            {
				Pool.Observer.FireEvent(new PlayShotEvent(shotData));
            }

            if (Pool.Model.Match.GetUserOnTurn().UserID == Pool.Model.Owner.UserID)
            {
                fsm.ChangeState(MatchState.PlayerShot, MatchImpulse.PhxComputed);
            }
            else
            {
                fsm.ChangeState(MatchState.OpponentShot, MatchImpulse.PhxComputed);
            }
        }
    }
}
