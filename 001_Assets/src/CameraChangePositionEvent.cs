/// <summary>
/// Event carrying a camera position given as a string.
/// </summary>
public class CameraChangePositionEvent : AbstractEvent {

    public string Position;
    public CameraChangePositionEvent(string position)
    {
        this.Position = position;
    }

}
