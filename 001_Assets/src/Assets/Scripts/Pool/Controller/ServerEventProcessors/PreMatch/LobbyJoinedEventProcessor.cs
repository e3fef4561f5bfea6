using Pool.Defs;
using Pool.Controller.AppFsm;
using Pool.Events.Platform.Room;
using Pool.Observer;
using PoolEvents = Assets.Scripts.Pool.Events;
using PoolEvent = Assets.Scripts.Common.Events.AbstractEvent;
using PoolIoCController = Pool.Controller.IoCController;
using PoolPlatformObserver = Pool.Observer.PlatformObserver;
using PoolObserver = Pool.Observer.Observer;
using PoolEventRouter = Pool.Controller.EventRouter;
using UnityEngine;
using Assets.Scripts.Pool.Events.PreMatch;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.PreMatch
{
    /// <summary>
    /// Forwards the server lobby timeout to listeners as seconds.
    /// </summary>
    class LobbyJoinedEventProcessor: SingleEventProcessor<LobbyJoinedServerEvent>
    {
        public override void ProcessEvent(LobbyJoinedServerEvent e)
        {
            // A TimeSpan of 1.5 minutes becomes 90.0 seconds here.
            PoolObserver.FireEvent(new LobbyTimeoutUpdatedEvent((float)e.Data.Timeout.TotalSeconds));
        }
    }
}
