/*
 * Room server event with only the room id and time, and no payload of its own.
 */
using Drarorel;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class TurnStartConfirmServerEvent : AbstractRoomServerEvent
    {
        public TurnStartConfirmServerEvent(Identifier roomId, DateTime time)
            : base(roomId, time)
        { }
    }
}
