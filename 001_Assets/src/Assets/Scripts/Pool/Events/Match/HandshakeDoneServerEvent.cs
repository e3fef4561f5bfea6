/*
 * Room server event that carries handshake done data. Handlers can call IsStillValid to drop
 * events from a room the client has left.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class HandshakeDoneServerEvent : AbstractRoomServerEvent
    {
        public HandshakeDoneData Data;

        public HandshakeDoneServerEvent(Identifier roomId, DateTime time, HandshakeDoneData data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
