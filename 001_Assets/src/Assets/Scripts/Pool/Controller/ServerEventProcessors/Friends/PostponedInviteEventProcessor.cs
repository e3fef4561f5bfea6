/*
 * Shows a postponed invite in the club with the Club dialog behaviour once the club FSM no longer
 * reports an atomic state. Unlike the club new-invite processor, it does not also wait on the
 * friends controller's CanReceiveInvites flag.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Events.Friends;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class PostponedInviteEventProcessor: SingleEventProcessor<PostponedInviteCtrlEvent>
    {
        FriendDialogsController controller;
        ClubFsm clubFsm;

        public PostponedInviteEventProcessor(
            ClubFsm clubFsm,
            FriendDialogsController controller)
        {
            this.clubFsm = clubFsm;
            this.controller = controller;

            postponeCondition = @event =>
            {
                return clubFsm.IsAtomicStateActive();
            };
        }
        public override void ProcessEvent(PostponedInviteCtrlEvent e)
        {
            controller.ShowFriendDialog(e, DialogFriendMessagesPopUpMediator.FriendDialogsBehaviour.Club);
        }
    }
}
