/*
 * Room server event that carries shot result data, together with the room id and time held by the
 * base.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    public class ShotResultServerEvent : AbstractRoomServerEvent
    {
        public ShotResultData Data;

        public ShotResultServerEvent(Identifier roomId, DateTime time, ShotResultData data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
