/*
 * Sends a friend match invite and manages the wait for an answer. Each event sends the invite for
 * the friend's user ID and the stage ID, moves the pre-match FSM to FriendRespondWaiting,
 * publishes a Sending status and starts a five-second coroutine. At most one coroutine is tracked
 * in cancelCoroutine, and Destroy kills it if it is still running.
 */
using System.Collections;
using UnityEngine;
using Drarorel.Multiplayer.Users;
using Drarorel.ClientSDK.Core;
using Drarorel.SDK;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Service.DrarorelPlatform;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends.MatchInvite
{
    internal class SendInviteRequestEventProcessor : SingleEventProcessor<SendInviteRequestCtrlEvent>
    {

        public PreMatchFsm fsm;
        private Coroutine cancelCoroutine;

        public SendInviteRequestEventProcessor(PreMatchFsm fsm)
        {
            this.fsm = fsm;
        }

        public override void Destroy()
        {
            base.Destroy();
            if (cancelCoroutine != null)
            {
                CoroutineManager.Instance.KillCoroutine(cancelCoroutine);
            }
        }

        public override void ProcessEvent(SendInviteRequestCtrlEvent e)
        {
            Pool.Service.Platform.FriendInviteService.InviteFriend(e.Friend.UserID, e.Stage.ID);
            fsm.ChangeState(PreMatchState.FriendRespondWaiting, PreMatchImpulse.InviteFriendRequestEvent);
            Pool.Observer.FireEvent(new InviteStatusChangedEvent(FriendInviteMessageType.Sending, e.Friend));

            // A new invite kills the previous timer, so an older coroutine cannot move the state
            // early for the new invite.
            if (cancelCoroutine != null)
            {
                CoroutineManager.Instance.KillCoroutine(cancelCoroutine);
            }

            cancelCoroutine = CoroutineManager.Instance.RunCoroutine(AllowCancel(5.0f));
        }

        IEnumerator AllowCancel(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            // If the state left FriendRespondWaiting within the five seconds, it is left alone;
            // otherwise it moves to FriendRespondWaitingCanExit with the TimedAction impulse.
            if (fsm.State == PreMatchState.FriendRespondWaiting)
            {
                fsm.ChangeState(PreMatchState.FriendRespondWaitingCanExit, PreMatchImpulse.TimedAction);
            }

            // Cleared so that Destroy and the next invite do not try to kill a coroutine that has
            // already finished.
            cancelCoroutine = null;
        }
    }
}
