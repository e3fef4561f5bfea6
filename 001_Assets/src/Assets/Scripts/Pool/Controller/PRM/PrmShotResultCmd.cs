using Assets.Scripts.Common.Controller.Commands;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Assets.Scripts.Utils;
using Drarorel;
using Drarorel.Diagnostics;
using Drarorel.Multiplayer.Rooms.Messages;
using Drarorel.Multiplayer.Simulation;
using Drarorel.Multiplayer.Users;
using Assets.Scripts.Pool.Controller.Commands.Match;
using ShotData = Drarorel.Physics.Framework.ShotData;
using ShotResultStatus = Drarorel.Multiplayer.Rules.ShotResultStatus;

namespace Assets.Scripts.Pool.Controller.PRM
{
	/// <summary>
	/// Executes the shot simulation. If a player's shot gets simulated on another device,
	/// then we need to execute the same shot on our device.
	/// </summary>
	public class PrmShotResultCmd : AbstractContinuousCmd
	{
		private ShotResultData shotResult;

		/// <summary>
		/// The command only completes when Finish runs, either straight away for an OK shot or once
		/// playback ends or is cancelled.
		/// </summary>
		public PrmShotResultCmd(ShotResultData shotResult, Identifier roomId)
			: base(roomId)
		{
			this.shotResult = shotResult;
		}

		protected override void Execute()
		{
			// Listeners are added before any playback starts so a finish event raised during
			// playback is not missed; Finish removes both.
			Pool.Observer.AddListener<PhysxAnimationFinishedEvent>(HandlePhxAnimFinished);
			Pool.Observer.AddListener<StopPhysxPlaybackEvent>(HandlePhxAnimCanceled);

			// If the room state does not accept a shot result, nothing runs and the command stays open
			// until one of the two playback events arrives.
			if (Pool.Service.Platform.RoomMsgStateManager.CheckMsg(Drarorel.Multiplayer.Rooms.RoomMessageDataTypes.ShotResult))
			{
				// Only the owner's own results are kept, so the model always holds the owner's
				// latest shot and never the opponent's.
				if (shotResult.PlayerID == Pool.Model.Owner.UserID)
				{
					Pool.Model.LastOwnerShotResult = shotResult;
				}

				Pool.CmdQueue.Add(new ShotStartCmd(shotResult));

				// An OK status skips local playback and completes at once after queuing the end
				// command.
				if (shotResult.Status == ShotResultStatus.OK)
				{
					Pool.Observer.FireEvent<AimStoppedEvent>(new AimStoppedEvent());

					Pool.CmdQueue.Add(new ShotEndCmd(shotResult));
					Finish();
				}
				else
				{
					Logger.WriteWarning("PrmShotResultCmd.Execute", string.Format("IsAI({0}) PlayerID({1}) UserID({2})", Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Opponent.UserID), shotResult.PlayerID, Pool.Model.Owner.UserID));
					// Against a remote human, the opponent's shot is simulated again here from the
					// stored start data so both devices play the same frames.
					if (!Drarorel.Multiplayer.Users.AIPlayer.IsAI(Pool.Model.Opponent.UserID))
					{
						if (shotResult.PlayerID != Pool.Model.Owner.UserID)
						{
							// Needs LastShotStartData to have been set by PrmShotStartCmd first,
							// since it is cleared below after use.
							ShotData shotData = Pool.Model.Physics.Shoot(Pool.Model.LastShotStartData);
							Pool.Model.LastCuBallIntPos = shotData.lastCueBallPos;
							Pool.Observer.FireEvent<PlayShotEvent>(new PlayShotEvent(shotData));
						}
						else
						{
							//Player shot was already validated and send to opponent so we can use it as is
							Pool.Observer.FireEvent<PlayShotEvent>(new PlayShotEvent(Pool.Model.LastShotData));
						}
					}
					else
					{
						//local game
						//use local data, everything was validated before
						Pool.Observer.FireEvent<PlayShotEvent>(new PlayShotEvent(Pool.Model.LastShotData));
					}
				}
				// Cleared so a later result cannot reuse the start data of this shot.
				Pool.Model.LastShotStartData = null;
			}
		}

		void HandlePhxAnimFinished(PhysxAnimationFinishedEvent e)
		{
			Finish();
		}

		private void HandlePhxAnimCanceled(StopPhysxPlaybackEvent e)
		{
			Finish();
		}

		/// <summary>
		/// Reached from several paths; listeners are removed before OnCompleted so a late playback
		/// event cannot complete the command twice.
		/// </summary>
		void Finish()
		{
			Pool.Observer.RemoveListener<PhysxAnimationFinishedEvent>(HandlePhxAnimFinished);
			Pool.Observer.RemoveListener<StopPhysxPlaybackEvent>(HandlePhxAnimCanceled);

			if (OnCompleted != null)
			{
				OnCompleted(this);
			}
		}
	}
}
