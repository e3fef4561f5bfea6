/// <summary>
/// Event with no payload, so the type alone is the signal.
/// </summary>
public class AimEndedEvent : AbstractEvent
{
    public AimEndedEvent() { }
}
