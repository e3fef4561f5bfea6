/*
 * Event that carries the index of the winning slot as an int, with no range check.
 */
using Assets.Scripts.Pool.Events;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.WheelOfFortune
{
    public class MinigameWinSlotAssignedEvent : AbstractEvent
    {
        public int WinningSlot;

        public MinigameWinSlotAssignedEvent(int winningSlot)
        {
            this.WinningSlot = winningSlot;
        }
    }
}
