/// <summary>
/// Event carrying whether the lamp should be shown or hidden.
/// </summary>
public class ToggleLampVisibleEvent : AbstractEvent
{
    public bool visible;

    public ToggleLampVisibleEvent(bool visible)
    {
        this.visible = visible;
    }
}
