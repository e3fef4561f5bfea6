/*
 * Handles currency-changed events only when their reason is LevelUp, using processing inherited
 * from CurrencyChangedEventProcessor. The caller supplies the postpone condition.
 */
using System;
using Drarorel.Runtime;
using Drarorel.Runtime.Services;
using Drarorel.Net;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Content;
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Events.User;
using Assets.Scripts.Pool.Controller.ServerEventInterpret.User;

namespace Assets.Scripts.Pool.Controller.ServerEventProcessors.User
{
    internal class LevelUpCurrencyRewardEventProcessor : CurrencyChangedEventProcessor
    {

        /// <summary>
        /// The base constructor gets null, and its postpone condition is then replaced by the
        /// caller's.
        /// </summary>
        public LevelUpCurrencyRewardEventProcessor(Func<AbstractControllerEvent, bool> postponeCondition) : base(null)
        {
            this.postponeCondition = postponeCondition;
        }
           
        public override bool CanProcess(AbstractControllerEvent e)
        {
            CurrencyChangedServerEvent currencyEvent = e as CurrencyChangedServerEvent;
            // A failed cast gives null, so events of other types are rejected.
            return currencyEvent != null && currencyEvent.Reason == PoolResourceController.Reason.LevelUp;
        }
    }
}
