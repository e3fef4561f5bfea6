/*
 * In pre-match, the base processor first shows the cancelled-invite dialog. The pre-match FSM then
 * returns to OpponentChoosing with the CancelInviteEvent impulse. No postpone condition is added,
 * so the base behaviour is kept.
 */
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class PreMatchCanceledInviteEventProcessor : CanceledInviteEventProcessor
    {

        PreMatchFsm preMatchFsm;

        public PreMatchCanceledInviteEventProcessor(
            FriendDialogsController controller,
            PreMatchFsm preMatchFsm) : base(controller)
        {
            this.preMatchFsm = preMatchFsm;
        }

        public override void ProcessEvent(InviteCanceledServerEvent e)
        {
            base.ProcessEvent(e);
            preMatchFsm.ChangeState(PreMatchState.OpponentChoosing, PreMatchImpulse.CancelInviteEvent);
        }
    }
}
