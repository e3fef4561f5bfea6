/// <summary>
/// Sets the balls up on the table (BallDisplacer). No caller goes through the interface yet, so it
/// names no members.
/// </summary>
public interface IBallDisplacer
{
}
