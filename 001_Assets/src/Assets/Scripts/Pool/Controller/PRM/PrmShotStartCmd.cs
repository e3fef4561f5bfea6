/*
 * Stores the received shot start data in the pool model and completes at once; PrmShotResultCmd
 * later replays that stored shot when the opponent's result arrives.
 */
using Assets.Scripts.Common.Controller.Commands;
using Drarorel;
using Drarorel.Multiplayer.Rooms.Messages;

namespace Assets.Scripts.Pool.Controller.PRM
{
	public class PrmShotStartCmd : AbstractContinuousCmd
	{
		ShotStartData ssd;

		public PrmShotStartCmd(ShotStartData ssd, Identifier roomId)
			: base(roomId)
		{
			this.ssd = ssd;
		}

		protected override void Execute()
		{
			Pool.Model.LastShotStartData = ssd;
			OnCompleted(this);
		}
	}
}
