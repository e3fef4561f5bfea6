/*
 * Room server event that carries match data. The type name is written out in full because, inside
 * this namespace, a bare Match would resolve to the namespace rather than the class.
 */
using Drarorel;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Events;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class MatchStartServerEvent : AbstractRoomServerEvent
    {
        public Drarorel.Multiplayer.Matches.Match Data;

        public MatchStartServerEvent(Identifier roomId, DateTime time, Drarorel.Multiplayer.Matches.Match data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
