/*
 * Handles SendShotRequestCtrlEvent by running Pool.Model.Physics.Shoot on a worker queued under
 * "shoot". The resulting ShotData is enqueued back to the main thread before PlayShotEvent is
 * fired, so all listeners run on the main thread.
 */
using Assets.Scripts.Pool.Events.Match;
using static Drarorel.Core.ApplicationFrameworkCore;
using ShotData = Drarorel.Physics.Framework.ShotData;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Physics.Framework;
using Drarorel.Threading;
using System;
using Assets.Scripts.Pool.Events.Platform.Room;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Sandbox
{
    class TestSendShotRequestEventProcessor : SingleEventProcessor<SendShotRequestCtrlEvent>
    {
        override public void ProcessEvent(SendShotRequestCtrlEvent e)
        {
            ComputeShot(e.Data, ProcessShot);
        }

        private void ComputeShot(ShotStartData shotStartData, Action<ShotData> onComputationFinished)
        {
            WorkerFactory.Enqueue("shoot", new Action<ShotStartData>(
                (data) =>
                {
                    ShotData shotData = Pool.Model.Physics.Shoot(data);
                    // Unity objects touched by the PlayShotEvent listeners may only be used from
                    // the main thread, hence the hop back.
                    DispatcherX.MainThreadEnqueue(() => { onComputationFinished(shotData); });
                }), shotStartData);
        }

        private void ProcessShot(ShotData shotData)
        {
            Pool.Observer.FireEvent(new PlayShotEvent(shotData));
        }
    }
}
