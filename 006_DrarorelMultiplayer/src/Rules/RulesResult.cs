/*
 * Holds a shot's status and the state derived from it. State has no setter and changes only when
 * Status is assigned, through the switch in its setter.
 */
using Drarorel.Multiplayer.Simulation;

namespace Drarorel.Multiplayer.Rules
{
	public class RulesResult
	{
		private ShotResultState state;
		private ShotResultStatus status;

		/// <summary>
		/// Both fields keep their enum defaults here.
		/// </summary>
		public RulesResult ()
		{
		}

		public RulesResult (ShotResultStatus status)
		{
			Status = status;
		}

		public ShotResultState State {
			get { return state; }
		}
		public ShotResultStatus Status {
			get { return status; }
			set {
				status = value;

				// A status not listed leaves State as it was. For example, F_HitOppBall gives Foul
				// and C_PocketNothing gives CorrectTerminateTurn.
				switch (value) {
						case ShotResultStatus.F_TimeOut:
						case ShotResultStatus.F_HitNothing:
						case ShotResultStatus.F_HitBlackBall:
						case ShotResultStatus.F_HitOppBall:
						case ShotResultStatus.F_PocketCueBall:
						case ShotResultStatus.F_PocketOppBall:
						case ShotResultStatus.F_ObjectBallDidntHitCushion:
					state = ShotResultState.Foul;
					break;
						case ShotResultStatus.F_PocketBlackBallWithHitAnotherBall:
						case ShotResultStatus.F_PocketBlackBallWithPocketAnotherBall:
						case ShotResultStatus.F_PocketBlackBall:
					state = ShotResultState.Lost;
					break;
						case ShotResultStatus.C_PocketBlackBall:
					state = ShotResultState.Won;
					break;
						case ShotResultStatus.C_PocketBall:
					state = ShotResultState.Correct;
					break;
						case ShotResultStatus.C_PocketNothing:
					state = ShotResultState.CorrectTerminateTurn;
					break;
						case ShotResultStatus.None:
					state = ShotResultState.None;
					break;
				}
			}
		}
	}
}
