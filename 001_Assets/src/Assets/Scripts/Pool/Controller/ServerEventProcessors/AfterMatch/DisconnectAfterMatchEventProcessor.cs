/*
 * When the other user disconnects after a match, announces the rematch as refused through the
 * observer. The call into ProcessRoomEvent comes from the generic base class.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Match;
using Assets.Scripts.Pool.Events.AfterMatch;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.AfterMatch
{
    class DisconnectAfterMatchEventProcessor : AbstractRoomEventProcessor<UserDisconnectedServerEvent>
    {
        public DisconnectAfterMatchEventProcessor()
        {
        }

        protected override void ProcessRoomEvent(UserDisconnectedServerEvent e)
        {
            Pool.Observer.FireEvent(new RematchStatusChangedEvent(RematchStatusChangedEvent.RematchStatus.Refused));
        }
    }
}
