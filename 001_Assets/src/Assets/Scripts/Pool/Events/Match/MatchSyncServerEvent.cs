/*
 * Room server event that carries match sync data. IsStillValid lets handlers discard syncs from
 * another room.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class MatchSyncServerEvent : AbstractRoomServerEvent
    {
        public MatchSyncData Data;

        public MatchSyncServerEvent(Identifier roomId, DateTime time, MatchSyncData data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
