/*
 * Applies currency-change server events to the resource controller and, for free-coin rewards,
 * also fires a coins-collected event. CanProcess first applies the base check and then filters by
 * the optional reason set given at construction.
 */
using Assets.Scripts.Pool.Controller.ServerEventProcessors;
using Assets.Scripts.Pool.Events.FreeCoin;
using System.Collections.Generic;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Model;

namespace Assets.Scripts.Pool.Controller.ServerEventInterpret.User
{
    public class CurrencyChangedEventProcessor: SingleEventProcessor<CurrencyChangedServerEvent>
    {
        /// <summary>
        /// Reasons this processor accepts; an empty set accepts every reason.
        /// </summary>
        private readonly HashSet<PoolResourceController.Reason> reasons;

        public CurrencyChangedEventProcessor(HashSet<PoolResourceController.Reason> reasons = null)
        {
            // A null argument becomes an empty set, which CanProcess treats as accept-all.
            this.reasons = reasons ?? new HashSet<PoolResourceController.Reason>();
        }

        public override bool CanProcess(Common.Events.AbstractControllerEvent e)
        {
            if(!base.CanProcess(e))
                return false;

            var ev = e as CurrencyChangedServerEvent;

            if(reasons.Count == 0)
                return true;

            return reasons.Contains(ev.Reason);
        }

		public override void ProcessEvent(CurrencyChangedServerEvent e)
        {
            Pool.Controller.Resources.ChangeResources(e.Type, e.Delta, e.Reason);
			// Only FreeCoin changes fire CoinsCollectedEvent, carrying the same delta just applied
			// to resources.
			if(e.Reason == PoolResourceController.Reason.FreeCoin)
			{
				Pool.Observer.FireEvent(new CoinsCollectedEvent(e.Delta));
			}
		}
    }
}
