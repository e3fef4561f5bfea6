/*
 * Room server event that keeps its disconnect data in a private field, so only code inside this
 * class can read it.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class UserDisconnectedServerEvent : AbstractRoomServerEvent
    {
        DisconnectEventData data;

        public UserDisconnectedServerEvent(Identifier roomId, DateTime time, DisconnectEventData data)
            : base(roomId, time)
        {
            this.data = data;
        }
    }
}
