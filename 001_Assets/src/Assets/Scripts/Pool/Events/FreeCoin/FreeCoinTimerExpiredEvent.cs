/*
 * Event with no payload, so subscribers react to its type alone.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.FreeCoin
{
    class FreeCoinTimerExpiredEvent : AbstractEvent
    {

    }
}
