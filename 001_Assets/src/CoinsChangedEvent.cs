using Drarorel.Collections;
using Drarorel.Multiplayer.Users;

/// <summary>
///     Dispatched in case of coins ammount changing.
/// </summary>
public class CoinsChangedEvent : AbstractEvent
{
    /// <summary>
    /// Both values are passed, so a listener can compute the delta, such as newVal minus oldVal.
    /// </summary>
    public long oldVal;
    public long newVal;

    public CoinsChangedEvent(long oldVal, long newVal)
    {
        this.oldVal = oldVal;
        this.newVal = newVal;
    }
}
