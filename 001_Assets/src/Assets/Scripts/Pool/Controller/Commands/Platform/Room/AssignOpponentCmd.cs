/*
 * Stores the opponent in the model before firing OpponentAssignedEvent, so listeners that read the
 * model during the event already see the new opponent.
 */
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Controller.Commands.Platform.Room
{
	public class AssignOpponentCmd : AbstractCommand
	{
		private PoolGameUser opponent;

		public AssignOpponentCmd (PoolGameUser opponent)
		{
			this.opponent = opponent;
		}

		protected override void Execute ()
		{
			Pool.Model.Opponent = opponent;
			Pool.Observer.FireEvent<OpponentAssignedEvent> (new OpponentAssignedEvent (opponent));
		}
	}
}
