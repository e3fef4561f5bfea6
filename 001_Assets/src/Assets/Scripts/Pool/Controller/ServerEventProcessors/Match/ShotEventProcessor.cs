/*
 * Receives ShotServerEvent, but ProcessRoomEvent has an empty body, so the event leaves the model
 * and the stored FSM untouched.
 */
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Match
{
    class ShotEventProcessor : AbstractRoomEventProcessor<ShotServerEvent>
    {
        MatchFsm matchFsm;

        public ShotEventProcessor(MatchFsm matchFsm)
        {
            this.matchFsm = matchFsm;
        }

        protected override void ProcessRoomEvent(ShotServerEvent e)
        {
        }
    }
}
