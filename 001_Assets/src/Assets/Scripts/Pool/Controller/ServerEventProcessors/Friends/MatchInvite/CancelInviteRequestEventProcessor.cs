/*
 * Handles the local request to withdraw a friend invite. It asks the platform invite service to
 * cancel the pending invite, then returns the pre-match FSM to OpponentChoosing with the
 * CancelInviteRequestEvent impulse.
 */
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends.MatchInvite
{
    internal class CancelInviteRequestEventProcessor : SingleEventProcessor<CancelInviteRequestCtrlEvent>
    {

        PreMatchFsm preMatchFsm;

        public CancelInviteRequestEventProcessor(PreMatchFsm preMatchFsm)
        {
            this.preMatchFsm = preMatchFsm;
        }

        public override void ProcessEvent(CancelInviteRequestCtrlEvent e)
        {
            Pool.Service.Platform.FriendInviteService.CancelFriendInvite();
            preMatchFsm.ChangeState(PreMatchState.OpponentChoosing, PreMatchImpulse.CancelInviteRequestEvent);
        }
    }
}
