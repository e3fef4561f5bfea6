/*
 * Room server event that carries shot data. Handlers can use IsStillValid to skip stale rooms.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class ShotServerEvent : AbstractRoomServerEvent
    {
        public ShotData Data;

        public ShotServerEvent(Identifier roomId, DateTime time, ShotData data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
