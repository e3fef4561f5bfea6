/*
 * Three rematch events: a server event that only forwards a room identifier and time to
 * AbstractRoomServerEvent, a status event carrying one RematchStatus value, and a field-less
 * button-press signal.
 */
using System;
using Drarorel;
using Assets.Scripts.Pool.Events.Match;
using Drarorel.Multiplayer.Rooms;

namespace Assets.Scripts.Pool.Events.AfterMatch
{
    class RematchServerEvent : AbstractRoomServerEvent
    {
        public RematchServerEvent(Identifier roomId, DateTime time) : base(roomId, time)
        {
        }
    }

    class RematchStatusChangedEvent : AbstractEvent
    {
        public enum RematchStatus
        {
            /// <summary>
            /// None is the first member and so the enum's default value.
            /// </summary>
            None,
            RequestSend,
            RequestReceived,
            Refused,   
        }

        public RematchStatus status;

        public RematchStatusChangedEvent(RematchStatus status)
        {
            this.status = status;
        }
    }

    class ReMatchButtonPressedEvent : AbstractEvent
    {
        public ReMatchButtonPressedEvent()
        {
        }
    }
}
