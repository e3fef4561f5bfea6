/*
 * Forwards each MatchSyncServerEvent's data and time to MatchSyncController.HandleReceivedSync,
 * which holds all the sync logic. The constructor clears the postpone condition.
 */
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Match;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class SyncEventProcessor : AbstractRoomEventProcessor<MatchSyncServerEvent>
    {
        MatchSyncController matchSyncController;

        public SyncEventProcessor(MatchSyncController matchSyncController)
        {
            this.matchSyncController = matchSyncController;
            postponeCondition = null;
        }

        protected override void ProcessRoomEvent(MatchSyncServerEvent e)
        {
            matchSyncController.HandleReceivedSync(e.Data, e.Time);
        }
    }
}
