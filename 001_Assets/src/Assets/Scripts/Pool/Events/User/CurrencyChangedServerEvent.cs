/*
 * Controller event reporting a currency change as a currency type, a long delta and a resource
 * controller reason. Unlike CashChangedEvent and CoinsChangedEvent, which carry old and new
 * values, it carries only the change.
 */
using Assets.Scripts.Common.Events;
using Assets.Scripts.Pool.Physics;
using Drarorel.Multiplayer;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.User
{
    public class CurrencyChangedServerEvent : AbstractControllerEvent
    {
        public CurrencyType Type;

        public long Delta;

        public PoolResourceController.Reason Reason;

        public CurrencyChangedServerEvent(CurrencyType type, long delta, PoolResourceController.Reason reason)
        {
            Type = type;
            Delta = delta;
            Reason = reason;
        }
    }
}
