/// <summary>
/// Mediator for Tab menu item.
/// </summary>
public class TabMediator : BaseMediator
{
    /// <summary>
    /// Index of the tab on which this mediator should be toggled on and off.
    /// </summary>
    public int TabIndex = 0;
}
