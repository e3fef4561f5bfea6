/*
 * Extension methods that keep a Match's per-shot bookkeeping. ShotStart resets the counters and
 * TurnResult. The collision, cushion and sink methods count events as the rules report them, and
 * SwitchTurn swaps the OnTurn and OnWait indices. The rules read these counters afterwards, so
 * ShotStart comes before any counting call for a shot.
 */
using Drarorel.Multiplayer.Maths;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Simulation;

namespace Drarorel.Multiplayer.Rules
{
	// The game's global Ball component would hide the simulation ball here.
	using Ball = Drarorel.Multiplayer.Simulation.Ball;

	public static class RulesHelper
	{
		public static void Init ()
		{
		}

		#region Match Events
		//*************************************************************************************
		//********** Data Collection
		//*************************************************************************************		
		public static void ShotStart (this Match match)
		{
			match.ShotCount ++;
			match.BallCollisionCount = 0;
			match.BallSunkCount = 0;
			match.CushionCollisionCount = 0;
			match.CueCushionCollisionCount = 0;
			match.TurnResult = new RulesResult ();
			match.Players [match.OnTurn].BallSunkCount = 0;
			// PlayedBallType keeps the group the shooter had before this shot's events could
			// change it.
			match.Players [match.OnTurn].PlayedBallType = match.Players [match.OnTurn].BallType;
	
			// TurnCount rises only when the shooter has no pocketing streak, so continuing a run
			// does not count as a new turn.
			if (match.Players [match.OnTurn].PocketedBallsInRow == 0)
				match.Players [match.OnTurn].TurnCount ++;
	
			match.IsCushionHitFirst = false;
			// 0 means no first hit has been recorded; BallCollision fills it in only while it is
			// still 0.
			match.FirstHitBallID = 0;
			match.TurnPocketedBalls = new Drarorel.Collections.Collection<Simulation.Ball> ();	
		}

		public static void SwitchTurn (this Match match)
		{
			byte OnTurn = match.OnTurn;
			// Calling SwitchTurn twice restores the original order.
			match.OnTurn = match.OnWait;
			match.OnWait = OnTurn;
		}

		public static void BallCollision (this Match match, int ballID, int ball2ID)
		{
			match.BallCollisionCount++;
			
			if (match.FirstHitBallID == 0)
				match.FirstHitBallID = ball2ID;
		}

		public static void CushionCollision (this Match match)
		{
			match.CushionCollisionCount++;
		}

		public static void CueCushionCollision (this Match match)
		{
			match.CueCushionCollisionCount++;
			
			// This is set only when the cue touches a cushion before any ball contact in the shot.
			if (match.BallCollisionCount == 0)
				match.IsCushionHitFirst = true;
		}

		public static void Sunk8Ball (this Match match, Ball ball, int pocketID)
		{
			match.BallSunkCount++;
			
			// The shooter is credited for the black, for any ball while they have no group, or for
			// a ball of their own group. For example, a solids player who sinks a stripe raises
			// only the match count.
			if (ball.Type == BallTypes.Black || match.Players [match.OnTurn].BallType == BallTypes.Unknown) {
				match.Players [match.OnTurn].BallSunkCount++;
				match.Players [match.OnTurn].BallsPotted += 1;
			} else if (match.Players [match.OnTurn].BallType != BallTypes.Black && match.Players [match.OnTurn].BallType == ball.Type) {
				match.Players [match.OnTurn].BallSunkCount++;
				match.Players [match.OnTurn].BallsPotted += 1;
			}
			
			// Every sunk ball is marked pocketed and listed for the shot, whether credited or not.
			ball.Pocket (pocketID);
			match.TurnPocketedBalls.Add (ball);
		}

		/// <summary>
		/// A separate ball with the same id, position, type and state, so a later change to the
		/// table ball (a re-spot) does not change the copy.
		/// </summary>
		public static Ball Copy (this Ball ball)
		{
			Ball copy = new Ball (ball.ID, new Vector2i (ball.Position.X, ball.Position.Y), ball.Type);
			if (ball.State == BallState.Pocketed)
				copy.Pocket (ball.PocketID);
			return copy;
		}

		public static void ChangePlayerPhase (this MatchPlayer player, short phaseNo)
		{
			player.CurrentGamePhase = phaseNo;
		}
		
		public static void ChangePlayerPhaseBallSet (this MatchPlayer player, short phaseNo, BallTypes ballType)
		{
			player.CurrentGamePhase = phaseNo;
			player.BallType = ballType;
		}
		
		public static bool AllPlayersBallsPocketed_8Ball (this Match match, int playerIndex)
		{
			// The result is true when no ball of the player's group is still Live, and also when
			// Balls is empty.
			for (int j = 0; j < match.Balls.Length; j++) {				
				if (match.Balls [j].Type == match.Players [playerIndex].BallType && match.Balls [j].State == BallState.Live) {
					return false;
				}
			}
			
			return true;
		}
		#endregion
	}
}
