/*
 * Controller event that carries the Money prize to claim, set once in its constructor.
 */
using Assets.Scripts.Common.Events;
using Drarorel.Multiplayer;

namespace Assets.Scripts.Pool.Events.WheelOfFortune
{
    class MinigameClaimRewardCtrlEvent : AbstractControllerEvent
    {
        public Money Prize;

        public MinigameClaimRewardCtrlEvent(Money prize)
        {
            this.Prize = prize;
        }
    }
}
