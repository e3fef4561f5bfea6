/*
 * Event carrying the Cue to recharge and the Vector3 target position of the money display.
 */
using Drarorel.Multiplayer.Products;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class CueRechargeButtonPressedEvent : AbstractEvent
    {
        public Cue Cue;
        public Vector3 TargetMoneyPosition;

        public CueRechargeButtonPressedEvent(Cue cue, Vector3 targetMoneyPosition)
        {
            Cue = cue;
            TargetMoneyPosition = targetMoneyPosition;
        }
    }
}
