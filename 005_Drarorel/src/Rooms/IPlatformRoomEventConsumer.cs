namespace Drarorel.Rooms
{
    /// <summary>
    /// Marks the game's room manager as the consumer of the platform's room events.
    /// </summary>
    public interface IPlatformRoomEventConsumer
    {
    }
}
