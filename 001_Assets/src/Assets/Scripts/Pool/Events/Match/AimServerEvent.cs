/*
 * Room server event that carries aim data, along with the room id and time passed to the base.
 */
using Drarorel;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class AimServerEvent : AbstractRoomServerEvent
    {
        public AimData Data;

        public AimServerEvent(Identifier roomId, DateTime time, AimData data) : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
