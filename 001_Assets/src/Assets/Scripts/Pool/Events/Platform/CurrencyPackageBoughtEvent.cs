/*
 * Empty event with no payload, derived from AbstractEvent.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Platform
{
    public class CurrencyPackageBoughtEvent : AbstractEvent
    {
    }
}
