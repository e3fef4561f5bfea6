using Drarorel.Multiplayer.Matches;

using Drarorel.Multiplayer.Simulation;



namespace Drarorel.Multiplayer.Rules

{
	/// <summary>
	/// Judges a shot for one player from the collision events it produced.
	/// </summary>
	public interface IRules

	{

		RulesResult Evaluate(Match match, long playerUserID, EventData[] collisions);

	}

}
