/*
 * Room server event that carries a MatchEnd payload, tagged with room id and time by the base.
 */
using Drarorel;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rooms.Events;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class MatchEndServerEvent : AbstractRoomServerEvent
    {
        public MatchEnd Data;

        public MatchEndServerEvent(Identifier roomId, DateTime time, MatchEnd data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
