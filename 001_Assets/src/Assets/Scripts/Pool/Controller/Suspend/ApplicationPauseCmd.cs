/*
 * Reacts to the app pausing or resuming. When a match exists, it records the pause in the turn
 * model. On pause it sends a give-up message. On resume it stops physics playback and queues a
 * disconnect, and in the club state it also cancels the match start and the camera close-up. The
 * pause-state event fires in every case.
 */
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Controller.Suspend
{
	public class ApplicationPauseCmd : AbstractCommand
	{
		private bool isPaused;

		public ApplicationPauseCmd (bool isPaused)
		{
			this.isPaused = isPaused;
		}

		protected override void Execute ()
		{
			if (Pool.Model != null && Pool.Model.Match != null) {
				Pool.Model.TurnModel.SetAppPaused (isPaused);
				if (!isPaused) {
					Pool.Observer.FireEvent<StopPhysxPlaybackEvent> (new StopPhysxPlaybackEvent ());
					Pool.CmdQueue.Add (new MatchDisconnectCmd ());
					if (Pool.Controller.Fsm.CurrentState is AppFsm.ClubStateCtrl) {
						Pool.Observer.FireEvent<MatchStartingCancelEvent> (new MatchStartingCancelEvent ());
						Pool.Observer.FireEvent<CameraCloseUpEvent> (new CameraCloseUpEvent (false));
					}
				} else {
					Pool.Service.Platform.Context.User.MsgSender.SendGiveUp ();
				}
			}
			Pool.Observer.FireEvent<ApplicationPauseStateChangedEvent> (new ApplicationPauseStateChangedEvent (isPaused));
		}
	}
}
