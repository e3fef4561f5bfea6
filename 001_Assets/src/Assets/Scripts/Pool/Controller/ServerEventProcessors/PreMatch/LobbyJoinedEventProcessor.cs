/*
 * Converts the lobby timeout from a joined-lobby server event to float seconds and fires it as a
 * timeout update.
 */
using Assets.Scripts.Pool.Defs;
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Events.Platform.Room;
using PoolEvents = Assets.Scripts.Pool.Events;
using UnityEngine;
using Assets.Scripts.Pool.Events.PreMatch;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.PreMatch
{
    class LobbyJoinedEventProcessor: SingleEventProcessor<LobbyJoinedServerEvent>
    {
        public override void ProcessEvent(LobbyJoinedServerEvent e)
        {
            // For example, a 90-second TimeSpan becomes 90f.
            Pool.Observer.FireEvent(new LobbyTimeoutUpdatedEvent((float)e.Data.Timeout.TotalSeconds));
        }
    }
}
