/// <summary>
///     Event raised when a page indicator is pressed (e.g. the dots used to follow indicate which page is active)
/// </summary>
public class PageControlButtonClicked : AbstractEvent
{
    /// <summary>
    /// Index of the page indicator that was pressed.
    /// </summary>
    public PageControlButtonClicked(int index)
    {
        Index = index;
    }

    public int Index { get; private set; }
}
