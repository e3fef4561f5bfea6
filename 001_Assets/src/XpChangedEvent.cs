/// <summary>
///     Dispatched in case of xp amount changing.
/// </summary>
public class XpChangedEvent : AbstractEvent
{
    /// <summary>
    /// Old and new values let listeners show the XP gained.
    /// </summary>
    public long oldVal;
    public long newVal;

    public XpChangedEvent(long oldVal, long newVal)
    {
        this.oldVal = oldVal;
        this.newVal = newVal;
    }
}
