/*
 * Relays the opponent's aim updates from the room to observers. It sets postponeCondition to null.
 * Instead of waiting, it drops updates while a shot animation plays, while a match sync is
 * running, or while the match is not in OpponentTurnStarted.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform.Room;
using Drarorel.ClientSDK.Core;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class AimEventProcessor : AbstractRoomEventProcessor<AimServerEvent>
    {
        private SyncController syncController;
        private MatchFsm matchFsm;

        public AimEventProcessor(MatchFsm matchFsm, MatchSyncController syncController)
        {
            this.syncController = syncController;
            this.matchFsm = matchFsm;
            postponeCondition = null;
        }

        protected override void ProcessRoomEvent(AimServerEvent e)
        {
            if (Pool.Model.IsShotAnimPlaying)
                return;

            if (syncController.IsSyncInProgress)
                return;

            if (matchFsm.State != MatchState.OpponentTurnStarted)
                return;

            // A direction with X and Y both 0 is published as AimStoppedEvent; any other direction
            // goes out with its spin as RoomAimChangedEvent.
            if (e.Data.Direction.X == 0 && e.Data.Direction.Y == 0)
            {
                Pool.Observer.FireEvent(new AimStoppedEvent());
            }
            else
            {
                Pool.Observer.FireEvent(new RoomAimChangedEvent(e.Data.Direction, e.Data.Spin));
            }
        }
    }
}
