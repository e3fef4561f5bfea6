/// <summary>
/// Empty event with no payload, derived from AbstractEvent.
/// </summary>
public class CueBallPlacedByPlayerEvent : AbstractEvent
{
}
