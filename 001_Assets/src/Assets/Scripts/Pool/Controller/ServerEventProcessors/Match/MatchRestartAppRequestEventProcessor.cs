/*
 * Handles a restart-app request during a match by ending the match locally as a disconnect.
 * Playback stops, the owner is marked NoAction with score 0 and the opponent's status is reset to
 * its default. The match FSM then moves to MatchEnd with the Disconnect impulse, and a
 * user-disconnected event for the current room is routed. A new restart request is dispatched
 * last, so the restart carries on through the event router.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Common.Events.Exceptions;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Utils;
using Assets.Scripts.Pool.Model;
using Drarorel.Multiplayer.Users;
using Assets.Scripts.Pool.Events;
using Drarorel.Multiplayer.Events;
using Drarorel.Multiplayer.Matches;
using Drarorel.Collections;
using Drarorel.Multiplayer.Maths;
using System;
using Drarorel.Multiplayer.Game;
using Drarorel.Multiplayer.Client.Definitions;
using Assets.Scripts.Pool.Events.Application;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    using MatchState = Assets.Scripts.Pool.Controller.AppFsm.MatchAppState.MatchState;
    internal class MatchRestartAppRequestEventProcessor : OneTimeEventProcessor<RestartAppRequestCtrlEvent>
    {
        private readonly MatchFsm fsm;

        public MatchRestartAppRequestEventProcessor(MatchFsm fsm)
        {
            this.fsm = fsm;
        }

        public override void ProcessEvent(RestartAppRequestCtrlEvent e)
        {
            // Base processing runs first, before any model changes.
            base.ProcessEvent(e);
            Pool.Observer.FireEvent(new StopPlaybackEvent());
            Pool.Model.Match.GetOwner().Status = MatchPlayerStatus.NoAction;
            Pool.Model.Match.GetOpponent().Status = default(MatchPlayerStatus);
            Pool.Model.Match.GetOwner().Score = 0;
            fsm.ChangeState(MatchState.MatchEnd, MatchImpulse.Disconnect);
            Pool.Controller.EventRouter.DispatchEvent(new Events.Match.UserDisconnectedServerEvent(Pool.Service.Platform.Context.RoomManager.CurrentRoomId, DateTime.Now, null));
            Pool.Controller.EventRouter.DispatchEvent(new RestartAppRequestCtrlEvent());
        }
    }
}
