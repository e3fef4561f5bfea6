/*
 * Scores a carom shot from its recorded events. Collision counts each distinct ball type the cue
 * ball touches, and at each new contact it folds pending cue cushion hits into the cushion count.
 * Evaluate awards points for two or three such contacts, checks the win rule, and otherwise passes
 * the turn; fewer than two contacts score nothing. ReturnBalls returns null rather than a list.
 */
using Drarorel.Collections;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Matches;
using Drarorel.Multiplayer.Rules;

namespace Drarorel.Multiplayer.Rules
{
	// The game's global Ball component would hide the simulation ball here.
	using Ball = Drarorel.Multiplayer.Simulation.Ball;

	public class RulesCarom : IRules {
		public const int COLLISION_CUE_BALL_TO_THIRD_OBJECT_BALL = 5;
		public const int COLLISION_CUE_BALL_TO_SECOND_OBJECT_BALL = 1;
		public const int COLLISION_CUE_BALL_TO_CUSHION = 1;
		public const int GOAL_SCORE = 12; // If score is higer, then opponent should have at least 2 less points to be able to win
		public const int SCORE_DIFFERENCE = 2;
		public const int MAX_SCORE = 30; // Reaching this score wins regardless of the difference

		public RulesResult Evaluate(Match match, long playerUserID, EventData[] collisions) {
			RulesHelper.ShotStart(match);
			
			Collection<BallTypes> touchedBalls = new Drarorel.Collections.Collection<BallTypes>(3);
			for (int index = 0; index < collisions.Length; index++) {
				Collision(match, collisions[index], touchedBalls);
			}
			
			int score = 0;
			if (match.BallCollisionCount == 3) {
				// Three distinct contacts score 5 + 3 = 8 points; two score 1 + 2 = 3.
				score += COLLISION_CUE_BALL_TO_THIRD_OBJECT_BALL + match.BallCollisionCount;
			} else if (match.BallCollisionCount == 2) {
				score += COLLISION_CUE_BALL_TO_SECOND_OBJECT_BALL + match.BallCollisionCount;
			} else {
				RulesHelper.SwitchTurn(match);
				return new RulesResult(ShotResultStatus.None);
			}
			match.Players[match.OnTurn].Score += score;

			long shooterScore = match.Players[match.OnTurn].Score;
			// A shot wins at GOAL_SCORE with a lead of at least SCORE_DIFFERENCE, or at MAX_SCORE.
			// Thus 14 against 12 wins, 12 against 11 does not, and 30 always wins.
			if (((shooterScore >= GOAL_SCORE) && (shooterScore >= match.Players[match.OnWait].Score + SCORE_DIFFERENCE)) || shooterScore >= MAX_SCORE) {
				match.Winner = match.Players[match.OnTurn];
				return new RulesResult(ShotResultStatus.S_Win);
			} else {
				RulesHelper.SwitchTurn(match);
				return new RulesResult(ShotResultStatus.None);
			}
		}

		public void Collision(Match match, EventData ballRecord, Collection<BallTypes> touchedBalls) {
			// Ball collision
			if (ballRecord.EventType == ShotEventType.BallCollision) {
				Ball cueBall, otherBall;
				if (match.Balls[ballRecord.BallId].Type == BallTypes.Cue) {
					cueBall = match.Balls[ballRecord.BallId];
					otherBall = match.Balls[ballRecord.PairId];
				} else {
					cueBall = match.Balls[ballRecord.PairId];
					otherBall = match.Balls[ballRecord.BallId];
				}

				if (cueBall.Type == BallTypes.Cue) {
					// Every cue-ball contact clears the pending cue cushion count, but only the
					// first contact with each type counts and carries that pending count over.
					if (!touchedBalls.Contains(otherBall.Type)) {
						match.BallCollisionCount++;
						touchedBalls.Add(otherBall.Type);
						match.CushionCollisionCount += match.CueCushionCollisionCount;
					} 
					match.CueCushionCollisionCount = 0;
				}
			}

			// Cushion collision
			if (ballRecord.EventType == ShotEventType.CushionCollision) {
				// Only cushion hits by ball index 0 are tracked.
				if (ballRecord.BallId == 0) {
					RulesHelper.CueCushionCollision(match);
				} 
			}
		}

		public Collection<Ball> ReturnBalls(Match match) {
			return null;
		}
	}
}
