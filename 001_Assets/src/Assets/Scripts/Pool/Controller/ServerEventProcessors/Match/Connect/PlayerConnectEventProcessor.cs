/*
 * Handles a player joining the room. When the joining user is not the owner, the opponent model is
 * set and an OpponentAssignedEvent fires. The pre-match subclass then moves its FSM to
 * OpponentConnected, with a postpone condition tied to RoomJoined.
 */
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match.Connect
{
    internal class BasePlayerConnectEventProcessor : AbstractRoomEventProcessor<PlayerConnectServerEvent>
    {
        protected override void ProcessRoomEvent(PlayerConnectServerEvent e)
        {
            // The owner's own connect event changes nothing; only another user's ID reaches the
            // model.
            if (e.Data.User.UserID != Pool.Model.Owner.UserID)
            {
                Pool.Model.Opponent = e.Data.User.User;
                Pool.Observer.FireEvent(new OpponentAssignedEvent(e.Data.User.User));
            }
        }
    }

    internal class PlayerConnectEventProcessor : BasePlayerConnectEventProcessor
    {
        private readonly PreMatchFsm preMatchFsm;

        public PlayerConnectEventProcessor(PreMatchFsm preMatchFsm)
        {
            this.preMatchFsm = preMatchFsm;
            postponeCondition = (e) => preMatchFsm.State != PreMatchState.RoomJoined;
        }

        protected override void ProcessRoomEvent(PlayerConnectServerEvent e)
        {
            base.ProcessRoomEvent(e);
            // The same ID check as the base, so the FSM advances only when it is the opponent who
            // connected.
            if (e.Data.User.UserID != Pool.Model.Owner.UserID)
            {
                preMatchFsm.ChangeState(PreMatchState.OpponentConnected, PreMatchImpulse.ConnectEvent);
            }
        }
    }
}
