/// <summary>
/// Event with no fields, so receiving one is the whole message.
/// </summary>
public class AppInitedEvent : AbstractEvent
{
    public AppInitedEvent()
    {
    }
}
