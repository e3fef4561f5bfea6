using Drarorel.Collections;
using Drarorel.Multiplayer.Users;

/// <summary>
///     Dispatched in case of cash ammount changing.
/// </summary>
public class CashChangedEvent : AbstractEvent
{
    /// <summary>
    /// Both values are passed, so listeners can animate the change from the old amount to the new
    /// one.
    /// </summary>
    public long oldVal;
    public long newVal;

    public CashChangedEvent(long oldVal, long newVal)
    {
        this.oldVal = oldVal;
        this.newVal = newVal;
    }
}
