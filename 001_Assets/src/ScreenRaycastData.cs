/// <summary>
/// What a screen raycast hit for a finger event (FingerEvent.Raycast).
/// </summary>
public class ScreenRaycastData
{
}
