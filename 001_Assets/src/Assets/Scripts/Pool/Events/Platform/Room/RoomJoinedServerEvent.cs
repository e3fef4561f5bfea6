using Assets.Scripts.Common.Events;

namespace Assets.Scripts.Pool.Events.Platform.Room
{
    /// <summary>
    /// Payload-free controller event signalling that a room was joined.
    /// </summary>
    internal class RoomJoinedServerEvent : AbstractControllerEvent
    {
    }
}
