using Drarorel.Multiplayer.Products;

/// <summary>
/// Dispatched when a cue is added to the player's inventory.
/// </summary>
public class CueAddedEvent : AbstractEvent
{
    /// <summary>
    /// The cue just added to the inventory.
    /// </summary>
    public Cue NewCue;

    public CueAddedEvent(Cue cue)
    {
        NewCue = cue;
    }
}
