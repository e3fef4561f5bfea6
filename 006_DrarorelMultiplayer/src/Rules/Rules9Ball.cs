/*
 * Applies nine-ball rules to one shot, keeping all state on the Match. Evaluate passes each
 * recorded event to Collision and stops early once the turn is lost. ShotEnd then settles the
 * status, switches the turn or records a winner, and retargets both players. ReturnBalls restores
 * a pocketed cue ball or nine ball after a foul.
 */
using System;
using Drarorel.Collections;
using Drarorel.Multiplayer;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rules;

namespace Drarorel.Multiplayer.Rules
{
	// The game's global Ball component would hide the simulation ball here.
	using Ball = Drarorel.Multiplayer.Simulation.Ball;

	public class Rules9Ball : IRules {
		public RulesResult Evaluate(Match match, long playerUserID, EventData[] collisions) {
			RulesHelper.ShotStart(match);
			
			for (int index = 0; index < collisions.Length; index++) {
				// Collision
				match.TurnResult.Status = Collision(match, collisions[index]);

				// This is checked after every event, so events that follow a lost state are not
				// examined.
				if (match.TurnResult.State == ShotResultState.Lost) {
					return ShotEnd(match);
				}
			}

			return ShotEnd(match);
		}

		public Collection<Ball> ReturnBalls(Match match) {
			Collection<Ball> returnedBalls = new Collection<Ball>();

			// Balls are returned only on a foul; otherwise the list is empty.
			if (match.TurnResult.State == ShotResultState.Foul) {
				if (match.Balls[0].State == BallState.Pocketed) {
					match.Balls[0].Set(0, 0);
					match.Balls[0].Return();
					returnedBalls.Add(match.Balls[0]);
				}

				if (match.Balls[9].State == BallState.Pocketed) {
					// The nine ball goes back to its position in PreviousBallsState, while the cue
					// ball is put at (0, 0).
					match.Balls[9].Set(match.PreviousBallsState[9].Position.X, match.PreviousBallsState[9].Position.Y);
					match.Balls[9].Return();
					returnedBalls.Add(match.Balls[9]);
				}
			}

			return returnedBalls;
		}

		public ShotResultStatus Collision(Match match, EventData ballRecord) {
			// Sunk
			if (ballRecord.EventType == ShotEventType.Pocketed) {
				Ball ball = match.Balls[ballRecord.BallId];
				// Only a live ball goes through SunkBall, so the counters move only for a ball
				// that is still live.
				if (ball.State == BallState.Live) {
					SunkBall(match, ball, ballRecord.PairId);
				}

				if (ball.Type == BallTypes.Cue) {
					return ShotResultStatus.F_PocketCueBall;
				}

				// This test comes before the legal case, so a nine ball sunk after a foul gives
				// F_PocketNineBall.
				if (match.TurnResult.State == ShotResultState.Foul && ball.ID == 9) {
					return ShotResultStatus.F_PocketNineBall;
				}

				if (match.BallCollisionCount > 0) {
					if (ball.ID == 9) {
						return ShotResultStatus.C_PocketNineBall;
					}
				}

				if (match.TurnResult.State != ShotResultState.Foul && match.TurnResult.State != ShotResultState.Lost && match.TurnResult.State != ShotResultState.Won) {
					return ShotResultStatus.C_PocketBall;
				}
			}

			// Ball collision
			if (ballRecord.EventType == ShotEventType.BallCollision) {
				Ball cueBall, otherBall;
				// An event may list the cue ball on either side, so the pair is swapped when
				// BallId is not the cue ball.
				if (match.Balls[ballRecord.BallId].Type == BallTypes.Cue) {
					cueBall = match.Balls[ballRecord.BallId];
					otherBall = match.Balls[ballRecord.PairId];
				} else {
					cueBall = match.Balls[ballRecord.PairId];
					otherBall = match.Balls[ballRecord.BallId];
				}

				RulesHelper.BallCollision(match, cueBall.ID, otherBall.ID);

				// Only the first contact is judged: hitting anything but the lowest-index live
				// ball's type is a foul.
				if (match.BallCollisionCount == 1 && otherBall.Type != LowestBallType(match)) {
					return ShotResultStatus.F_HitIncorrectBall;
				}
			}

			// Cushion collision
			if (ballRecord.EventType == ShotEventType.CushionCollision) {
				if (match.TurnResult.State != ShotResultState.Foul) {
					Ball ball = match.Balls[ballRecord.BallId];
					if (ball.Type == BallTypes.Cue) {
						RulesHelper.CueCushionCollision(match);
					} else {
						RulesHelper.CushionCollision(match);
					}
				}
			}

			return match.TurnResult.Status;
		}

		public RulesResult ShotEnd(Match match) {
			match.Players[match.OnTurn].PocketedBallsInRow += match.Players[match.OnTurn].BallSunkCount;
			// A shot that sinks nothing and has no foul is classified by contact: no ball contact
			// gives F_HitNothing, no cushion gives F_ObjectBallDidntHitCushion, otherwise
			// C_PocketNothing.
			if (match.BallSunkCount == 0 && match.TurnResult.State != ShotResultState.Foul) {
				if (match.BallCollisionCount == 0) {
					match.TurnResult.Status = ShotResultStatus.F_HitNothing;
				} else if (match.CushionCollisionCount == 0) {
					match.TurnResult.Status = ShotResultStatus.F_ObjectBallDidntHitCushion;
				} else {
					match.TurnResult.Status = ShotResultStatus.C_PocketNothing;
				}
			}

			if (match.TurnResult.State == ShotResultState.CorrectTerminateTurn || match.TurnResult.State == ShotResultState.Foul) {
				RulesHelper.SwitchTurn(match);
			} else if (match.TurnResult.State == ShotResultState.Won) {
				match.Winner = match.Players[match.OnTurn];
			}
			// This runs after any SwitchTurn, so both players get the lowest live type as their
			// target.
			match.Players[match.OnTurn].BallType = LowestBallType(match);
			match.Players[match.OnWait].BallType = LowestBallType(match);

			return match.TurnResult;
		}

		private void SunkBall(Match match, Ball ball, int pocketID) {
			ball.Pocket(pocketID);
			if (ball.Type != BallTypes.Cue) {
				match.BallSunkCount++;
				match.Players[match.OnTurn].BallSunkCount++;
				match.Players[match.OnTurn].BallsPotted++;
			}
			match.TurnPocketedBalls.Add(ball.Copy());
		}

		private BallTypes LowestBallType(Match match) {
			// The scan starts at index 1 to skip the cue ball at index 0, and returns None when no
			// object ball is live.
			for (int i = 1; i < match.Balls.Length; i++) {
				if (match.Balls[i].State == BallState.Live) {
					return match.Balls[i].Type;
				}
			}
			return BallTypes.None;
		}
	}
}
