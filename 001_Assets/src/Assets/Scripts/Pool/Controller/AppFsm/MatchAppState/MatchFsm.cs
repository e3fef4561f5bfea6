/*
 * Defines the legal match-state transitions, starting from TurnEnded. A normal turn goes
 * TurnEnded, TurnStartInited, then either side's turn, shot start and shot, and back to TurnEnded
 * on the shot result; ShotResultEvent also ends the turn from the intermediate states so a result
 * arriving early still closes it. MatchEnd, Disconnect and GaveUp impulses are accepted from every
 * state.
 */
namespace Assets.Scripts.Pool.Controller.AppFsm.MatchAppState
{
	/// <summary>
	/// Arrangement of states and transition for match process.
	/// </summary>
	public class MatchFsm:SubFsm<MatchState, MatchImpulse>
	{
		#region INIT

		public MatchFsm():base(MatchState.TurnEnded)
		{
		}

		protected override void DefineTransitions()
		{
			AddTransition(MatchState.TurnEnded, MatchImpulse.TurnStartEvent, MatchState.TurnStartInited);
			// TurnStartConfirmEvent leads to either the opponent's or the owner's turn;
			// ChangeState is called with both a target state and an impulse, as the give-up
			// handler shows, so the caller picks which one.
			AddTransition(MatchState.TurnStartInited, MatchImpulse.TurnStartConfirmEvent, MatchState.OpponentTurnStarted);
			AddTransition(MatchState.TurnStartInited, MatchImpulse.TurnStartConfirmEvent, MatchState.PlayerTurnStarted);
			AddTransition(MatchState.PlayerTurnStarted, MatchImpulse.ShotSend, MatchState.PlayerShotStarted);
			AddTransition(MatchState.PlayerShotStarted, MatchImpulse.PhxComputed, MatchState.PlayerShot);
			AddTransition(MatchState.PlayerShot, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);
			AddTransition(MatchState.OpponentTurnStarted, MatchImpulse.ShotStartEvent, MatchState.OpponentShot);
			AddTransition(MatchState.OpponentTurnStarted, MatchImpulse.ShotSend, MatchState.OpponentShotStarted);
			AddTransition(MatchState.OpponentShotStarted, MatchImpulse.PhxComputed, MatchState.OpponentShot);
			AddTransition(MatchState.OpponentShot, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);

			AddTransition(MatchState.PlayerTurnStarted, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);			// Timeout
			AddTransition(MatchState.PlayerTurnTimeOuted, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);			// Timeout
			// The only transition into PlayerTurnTimeOuted, which leaves again only on a shot
			// result or match-wide impulses.
			AddTransition(MatchState.PlayerTurnStarted, MatchImpulse.TimeOut, MatchState.PlayerTurnTimeOuted);			// Timeout
			AddTransition(MatchState.PlayerShotStarted, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);			// Timeout
			AddTransition(MatchState.OpponentTurnStarted, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);			// Timeout
			AddTransition(MatchState.OpponentShotStarted, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);			// Timeout
			AddTransition(MatchState.TurnStartInited, MatchImpulse.ShotResultEvent, MatchState.TurnEnded);

            AddTransition(MatchState.GaveUp, MatchImpulse.MatchEnd, MatchState.MatchEnd);

            AddAllStateTransition(MatchImpulse.MatchEnd, MatchState.MatchEnd);
            AddAllStateTransition(MatchImpulse.Disconnect, MatchState.MatchEnd);
            AddAllStateTransition(MatchImpulse.GaveUp, MatchState.GaveUp);
		}

		/// <summary>
		/// Adds the transition for every value of MatchState, including the target itself, so for
		/// example MatchEnd to MatchEnd and GaveUp to GaveUp are also allowed.
		/// </summary>
		private void AddAllStateTransition(MatchImpulse impulse, MatchState newState) {
			System.Array states = System.Enum.GetValues(typeof(MatchState));
			foreach (MatchState state in states){
				AddTransition(state, impulse, newState);
			}
		}
		
		#endregion	
	}
}
