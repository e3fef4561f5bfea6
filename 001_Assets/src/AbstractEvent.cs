using Drarorel.Data;

/// <summary>
///This is the abstract base for all Events.
/// </summary>
public abstract class AbstractEvent
{
    /// <summary>
    /// Protected, so only subclasses can create events.
    /// </summary>
    protected AbstractEvent()
    {
    }
}
