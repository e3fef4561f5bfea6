/// <summary>
/// Phase of a timed game event, such as the in-game countdown.
/// </summary>
public enum EventStatus
{
    Started
}
