/*
 * Publishes each friend invite status change to observers, together with the opponent taken from
 * the invite arguments. When the status is StartMatch, it first dispatches a search-opponent
 * request through the controller's event router. That request carries the stage looked up by the
 * invite's stage ID and the invite's arguments.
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
    class InviteStatusChangedEventProcessor : SingleEventProcessor<InviteStatusChangedServerEvent>
    {
        public InviteStatusChangedEventProcessor()
        { }

        public override void ProcessEvent(InviteStatusChangedServerEvent e)
        {
            // The search request is dispatched before the status event fires, for StartMatch only.
            if (e.Type == FriendInviteMessageType.StartMatch)
            {
                Pool.Controller.EventRouter.DispatchEvent(new SearchOpponentRequestCtrlEvent(
                    Pool.Defs.Stages.GetItemById(e.Args.StageID),
                    e.Args.Args
                ));
            }

            Pool.Observer.FireEvent(new InviteStatusChangedEvent(e.Type, e.Args.Args.GetOpponent()));
        }
    }
}
