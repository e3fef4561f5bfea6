/*
 * Room server event that carries shot start data. It is the room-tagged counterpart of
 * PlayerShotEvent, which carries the same payload type without a room id.
 */
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class ShotStartServerEvent : AbstractRoomServerEvent
    {
        public ShotStartData Data;

        public ShotStartServerEvent(Identifier roomId, DateTime time, ShotStartData data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
