/*
 * Room server event that carries a simulation ball. The full type name picks Drarorel's simulation
 * Ball rather than the unqualified Ball type used by other events.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class ReturnBallServerEvent : AbstractRoomServerEvent
    {
        public Drarorel.Multiplayer.Simulation.Ball Data;

        public ReturnBallServerEvent(Identifier roomId, DateTime time, Drarorel.Multiplayer.Simulation.Ball data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
