/// <summary>
/// Event with no payload, so subscribers react to its type only.
/// </summary>
public class AimStoppedEvent : AbstractEvent
{
    public AimStoppedEvent() { }
}
