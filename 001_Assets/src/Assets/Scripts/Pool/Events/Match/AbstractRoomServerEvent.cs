/*
 * Base for server room events. Every subclass passes a room id and a timestamp to this
 * constructor, so handlers can check later whether the event still belongs to the room the client
 * is in.
 */
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Pool.Service.DrarorelPlatform.Room;
using Assets.Scripts.Common.Events;
using Drarorel;
using Drarorel.Multiplayer.Rooms.Events;
using System;
using Drarorel.Rooms;
using Drarorel.Runtime;

namespace Assets.Scripts.Pool.Events.Match
{
    /// <summary>
    /// Base type for all events that originate from the room server.
    /// </summary>
    public class AbstractRoomServerEvent : NonPersistingControllerEvent
    {

        public Identifier RoomId;
        public DateTime Time;

        public AbstractRoomServerEvent(Identifier roomId, DateTime time)
        {
            this.RoomId = roomId;
            this.Time = time;
        }

        /// <summary>
        /// Looks up the current room manager through InstanceProvider. It returns false when none
        /// is found, and otherwise true only when this event's RoomId equals the manager's
        /// CurrentRoomID.
        /// </summary>
        public bool IsStillValid()
        {
            RoomManagerBase<PlatformRoomClient, PoolGameUser> roomManager = InstanceProvider.Get<RoomManagerBase<PlatformRoomClient, PoolGameUser>>();
            // Casting to object forces a plain reference null check, bypassing any == operator the
            // manager type may overload.
            if ((object)roomManager == null)
                return false;
            return this.RoomId == roomManager.CurrentRoomID;
        }

    }
}
