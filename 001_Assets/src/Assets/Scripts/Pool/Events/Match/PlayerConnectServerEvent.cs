/*
 * Room server event that carries connect data typed to PoolGameUser. This subclass adds only the
 * payload, and the room id and time still go to the base.
 */
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class PlayerConnectServerEvent : AbstractRoomServerEvent
    {
        public  ConnectEventData<PoolGameUser>  Data;

        public PlayerConnectServerEvent(Identifier roomId, DateTime time, ConnectEventData<PoolGameUser>  data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
