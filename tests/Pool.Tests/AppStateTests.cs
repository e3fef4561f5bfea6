/*
 * Tests the match and club state machines from outside. Each test builds a fresh machine and
 * records what OnStateChange reports. It then asks for transitions with ChangeState; the match
 * machine also takes the impulse behind each one. Finally it compares the recorded changes and the
 * final State with what the tables allow.
 */
using System.Collections.Generic;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Xunit;

namespace Pool.Tests
{
    /// <summary>The game's state machines, driven through their own transition tables.</summary>
    public class AppStateTests
    {
        [Fact]
        public void MatchFsm_RunsTheOwnersTurnFromTurnStartToTheShotResult()
        {
            // A new MatchFsm starts in TurnEnded, as the refusal test below asserts, so
            // TurnStartEvent is the first impulse given here.
            var fsm = new MatchFsm();
            var seen = new List<MatchState>();
            // Only the entered state is kept, so the final assert checks both which states were
            // entered and their order.
            fsm.OnStateChange += (oldState, newState) => seen.Add(newState);

            fsm.ChangeState(MatchState.TurnStartInited, MatchImpulse.TurnStartEvent);
            fsm.ChangeState(MatchState.PlayerTurnStarted, MatchImpulse.TurnStartConfirmEvent);
            fsm.ChangeState(MatchState.PlayerShotStarted, MatchImpulse.ShotSend);
            fsm.ChangeState(MatchState.PlayerShot, MatchImpulse.PhxComputed);
            fsm.ChangeState(MatchState.TurnEnded, MatchImpulse.ShotResultEvent);

            Assert.Equal(new[] { MatchState.TurnStartInited, MatchState.PlayerTurnStarted, MatchState.PlayerShotStarted,
                MatchState.PlayerShot, MatchState.TurnEnded }, seen);
        }

        [Fact]
        public void MatchFsm_RefusesAChangeItsTableDoesNotList()
        {
            var fsm = new MatchFsm();
            bool changed = false;
            fsm.OnStateChange += (oldState, newState) => changed = true;

            // A shot cannot be sent before the turn has started.
            fsm.ChangeState(MatchState.PlayerShotStarted, MatchImpulse.ShotSend);

            // A refused change leaves the machine in its starting state and raises no
            // OnStateChange.
            Assert.Equal(MatchState.TurnEnded, fsm.State);
            Assert.False(changed);
        }

        [Fact]
        public void MatchFsm_GivingUpMidShotLeadsToTheMatchEnd()
        {
            var fsm = new MatchFsm();
            fsm.ChangeState(MatchState.TurnStartInited, MatchImpulse.TurnStartEvent);
            fsm.ChangeState(MatchState.OpponentTurnStarted, MatchImpulse.TurnStartConfirmEvent);
            fsm.ChangeState(MatchState.OpponentShot, MatchImpulse.ShotStartEvent);

            // GaveUp is accepted from OpponentShot, in the middle of a shot. MatchEnd is then
            // accepted from GaveUp.
            fsm.ChangeState(MatchState.GaveUp, MatchImpulse.GaveUp);
            Assert.Equal(MatchState.GaveUp, fsm.State);
            fsm.ChangeState(MatchState.MatchEnd, MatchImpulse.MatchEnd);
            Assert.Equal(MatchState.MatchEnd, fsm.State);
        }

        [Fact]
        public void ClubFsm_ReportsTheMenuItOpensAndOnlyProgressStatesAreAtomic()
        {
            var fsm = new ClubFsm();
            var changes = new List<(ClubMenuState, ClubMenuState)>();
            fsm.OnStateChange += (oldState, newState) => changes.Add((oldState, newState));

            // The first change starts from None, the club machine's initial state, as the recorded
            // pairs show.
            fsm.ChangeState(ClubMenuState.UserProfile);
            // UserProfile is an ordinary menu state, so it is not atomic. LoginInProgress is a
            // progress state and is atomic.
            Assert.False(fsm.IsAtomicStateActive());
            fsm.ChangeState(ClubMenuState.LoginInProgress);
            Assert.True(fsm.IsAtomicStateActive());

            Assert.Equal(new[] { (ClubMenuState.None, ClubMenuState.UserProfile), (ClubMenuState.UserProfile, ClubMenuState.LoginInProgress) }, changes);
            // GetStateGroup is static, so the group of a state can be asked for without a machine.
            Assert.Equal(ClubMenuStateGroup.Other, ClubFsm.GetStateGroup(ClubMenuState.Settings));
        }
    }
}
