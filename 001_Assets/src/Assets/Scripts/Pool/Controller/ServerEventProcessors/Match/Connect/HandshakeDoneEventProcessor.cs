/*
 * Handles the server's handshake-done event in three flows. The pre-match and rematch processors
 * run the shared base work and then move their state machine to its handshake-done state, while
 * the tutorial one only invokes an optional callback. Both FSM variants have postpone conditions
 * tied to MatchStarted, the state set by the matching match-start processor, which keeps the
 * handshake after the match start.
 */
using System;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.PreMatch;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match.Connect
{
    internal class HandshakeDoneEventProcessor : BaseHandshakeDoneEventProcessor
    {
        private readonly PreMatchFsm preMatchFsm;

        public HandshakeDoneEventProcessor(PreMatchFsm preMatchFsm)
        {
            this.preMatchFsm = preMatchFsm;
            postponeCondition = (e) => preMatchFsm.State != PreMatchState.MatchStarted;
        }

        protected override void ProcessRoomEvent(HandshakeDoneServerEvent e)
        {
            base.ProcessRoomEvent(e);

            preMatchFsm.ChangeState(PreMatchState.HandShakeDone, PreMatchImpulse.HandshakeDoneEvent);
            // This fires after the FSM change and passes the opponent model that the
            // player-connect processor stored earlier.
            Pool.Observer.FireEvent(new NewOpponentAssignedEvent(Pool.Model.Opponent));
        }
    }

    internal class TutorialHandshakeDoneEventProcessor : BaseHandshakeDoneEventProcessor
    {
        private readonly Action OnHandshakeDone;

        public TutorialHandshakeDoneEventProcessor(Action onHandshakeDone)
        {
            OnHandshakeDone = onHandshakeDone;
        }

        protected override void ProcessRoomEvent(HandshakeDoneServerEvent e)
        {
            base.ProcessRoomEvent(e);
            // The callback may be null, and then nothing happens beyond the base work.
            if (OnHandshakeDone != null) OnHandshakeDone();
        }
    }

    internal class RematchHandshakeDoneEventProcessor : BaseHandshakeDoneEventProcessor
    {
        private readonly AppFsm.AfterMatchState.AfterMatchFsm fsm;

        public RematchHandshakeDoneEventProcessor(AppFsm.AfterMatchState.AfterMatchFsm fsm)
        {
            this.fsm = fsm;
            postponeCondition = (e) => fsm.State != AppFsm.AfterMatchState.AfterMatchState.MatchStarted;
        }

        protected override void ProcessRoomEvent(HandshakeDoneServerEvent e)
        {
            base.ProcessRoomEvent(e);
            fsm.ChangeState(AppFsm.AfterMatchState.AfterMatchState.HandshakeDone);
        }
    }
}
