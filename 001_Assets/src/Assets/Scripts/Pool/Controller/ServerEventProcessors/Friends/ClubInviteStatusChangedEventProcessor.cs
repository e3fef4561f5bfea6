/*
 * Extends invite status handling for the club. The base processor first dispatches any search
 * request and publishes the status change. On a StartMatch status, this class then switches the
 * app FSM to a new pre-match state for the invite's stage, with friends as the opponent type.
 */
using Assets.Scripts.Pool.Controller.AppFsm;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.PreMatchState;
using Assets.Scripts.Pool.Events.Friends;
using Assets.Scripts.Pool.Events.PreMatch;
using Assets.Scripts.Pool.Service.DrarorelPlatform;
using Assets.Scripts.Utils;
using Drarorel.Multiplayer.Client;
using Drarorel.Multiplayer.Users;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Friends
{
    class ClubInviteStatusChangedEventProcessor : InviteStatusChangedEventProcessor
    {
        Fsm fsm;
        public ClubInviteStatusChangedEventProcessor(Fsm fsm)
        {
            this.fsm = fsm;
        }

        public override void ProcessEvent(InviteStatusChangedServerEvent e)
        {
            base.ProcessEvent(e);

            // This runs after base.ProcessEvent, so on StartMatch the search-opponent request is
            // dispatched before the FSM switch.
            if (e.Type == FriendInviteMessageType.StartMatch)
            {
                fsm.SwitchState(new PreMatchStateCtrl(Pool.Defs.Stages.GetItemById(e.Args.StageID), PreMatchOpponentType.Friends));
            }
        }
    }
}
