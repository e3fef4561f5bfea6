namespace Assets.Scripts.Pool.Events.Match
{
	/// <summary>
	/// Fired after the shots and the UI is initialized
	/// </summary>
    public class MatchInitedEvent
    {
    }
}
