/*
 * Empty event; PrmShotResultCmd finishes when it receives one during shot playback.
 */
using UnityEngine;

namespace Assets.Scripts.Pool.Events.Match
{
    public class StopPhysxPlaybackEvent : AbstractEvent
    {
    }
}
