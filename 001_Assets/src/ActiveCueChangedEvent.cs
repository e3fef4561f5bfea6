/// <summary>
///     Dispatched when the active cue is changed.
/// </summary>
public class ActiveCueChangedEvent : AbstractEvent
{
    /// <summary>
    /// Both ids are passed, so listeners can update the old cue and the new one.
    /// </summary>
    public long NewCueId;
    public long OldCueId;

    public ActiveCueChangedEvent(long newCueID, long oldCueId)
    {
        NewCueId = newCueID;
        OldCueId = oldCueId;
    }
}
