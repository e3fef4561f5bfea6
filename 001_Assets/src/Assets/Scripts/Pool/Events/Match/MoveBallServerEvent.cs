/*
 * Room server event that carries ball move data, tagged with room id and timestamp by the base
 * class.
 */
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using Drarorel.Multiplayer.Rooms.Messages;
using System;

namespace Assets.Scripts.Pool.Events.Match
{
    class MoveBallServerEvent : AbstractRoomServerEvent
    {
        public BallMoveData Data;

        public MoveBallServerEvent(Identifier roomId, DateTime time, BallMoveData data)
            : base(roomId, time)
        {
            this.Data = data;
        }
    }
}
