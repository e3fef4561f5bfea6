/// <summary>
/// The part of a match the AI plans a shot for: the opening break or any later shot.
/// </summary>
public enum GamePhase
{
	Default,
	Break
}
