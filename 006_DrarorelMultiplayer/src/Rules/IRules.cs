using Drarorel.Collections;

using Drarorel.Multiplayer.Matches;

using Drarorel.Multiplayer.Simulation;



namespace Drarorel.Multiplayer.Rules

{
	// The game's global Ball component would hide the simulation ball here.
	using Ball = Drarorel.Multiplayer.Simulation.Ball;

	/// <summary>
	/// Judges a shot for one player from the collision events it produced.
	/// </summary>
	public interface IRules

	{

		RulesResult Evaluate(Match match, long playerUserID, EventData[] collisions);

		/// <summary>
		/// Puts back on the table the balls the last evaluated shot requires back, and returns
		/// them.
		/// </summary>
		Collection<Ball> ReturnBalls(Match match);

	}

}
