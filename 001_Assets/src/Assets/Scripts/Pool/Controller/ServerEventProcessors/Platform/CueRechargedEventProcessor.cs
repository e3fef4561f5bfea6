/*
 * Gives the club menu and the after-match screen their own handling of a successful cue recharge
 * on top of the shared base: each adds an FSM transition, the club one after the base update and
 * the after-match one before it.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Controller.AppFsm.ClubState;
using Assets.Scripts.Pool.Controller.AppFsm.MatchAppState;
using Assets.Scripts.Pool.Controller.AppFsm.AfterMatchState;
using Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform;
using Assets.Scripts.Pool.Events.Club;
using Assets.Scripts.Pool.Events.Match;
using Assets.Scripts.Pool.Events.Platform;
using Drarorel.Multiplayer.Products;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.Platform
{
    internal class CueRechargedEventProcessor : BaseCueRechargedEventProcessor
    {
        private ClubFsm clubFsm;

        public CueRechargedEventProcessor(ClubFsm clubFsm)
        {
            this.clubFsm = clubFsm;
            // The postpone condition is true whenever the club FSM is outside BuyingInProgress.
            postponeCondition = (AbstractControllerEvent e) => clubFsm.State != ClubMenuState.BuyingInProgress;
        }

        public override void ProcessEvent(CueRechargedServerEvent e)
        {
            base.ProcessEvent(e);

            // Runs after the cue and transaction events, so the club returns to CuesOwned once
            // listeners have seen the recharged cue.
            clubFsm.ChangeState(ClubMenuState.CuesOwned);
        }
    }
    internal class AfterMatchCueRechargedEventProcessor : BaseCueRechargedEventProcessor
    {
        private AfterMatchFsm afterMatchFsm;

        public AfterMatchCueRechargedEventProcessor(AfterMatchFsm afterMatchFsm)
        {
            this.afterMatchFsm = afterMatchFsm;
        }

        public override void ProcessEvent(CueRechargedServerEvent e)
        {
            // The FSM enters RepairingCue before the base fires its events, so their listeners
            // already see that state; this constructor sets no postpone condition.
            afterMatchFsm.ChangeState(AfterMatchState.RepairingCue);

            base.ProcessEvent(e);
        }
    }
}
