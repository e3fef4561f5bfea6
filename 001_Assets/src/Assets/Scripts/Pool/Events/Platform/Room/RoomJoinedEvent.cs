namespace Assets.Scripts.Pool.Events.Platform.Room
{
    /// <summary>
    /// Payload-free event signalling that a room was joined.
    /// </summary>
    public class RoomJoinedEvent : AbstractEvent
    {
    }
}
