/*
 * Room server event carrying ServerCtrlData. The room identifier and time are handed to the
 * AbstractRoomServerEvent base constructor.
 */
using System;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Rooms.Messages;

namespace Assets.Scripts.Pool.Events.Platform.Room
{
    internal class ServerControlServerEvent : AbstractRoomServerEvent
    {
        public ServerCtrlData Data;

        public ServerControlServerEvent(Drarorel.Identifier roomId, DateTime time, ServerCtrlData data) : base(roomId, time)
        {
            Data = data;
        }
    }
}
