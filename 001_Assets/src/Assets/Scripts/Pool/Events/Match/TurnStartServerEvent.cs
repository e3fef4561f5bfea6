/*
 * Room server event that carries turn start data. Like every room server event, it can be checked
 * against the current room.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    public class TurnStartServerEvent : AbstractRoomServerEvent
    {
        public TurnStartData Data;

        public TurnStartServerEvent(Identifier roomId, DateTime time, TurnStartData data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
