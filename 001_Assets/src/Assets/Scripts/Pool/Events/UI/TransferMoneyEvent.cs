/*
 * Event requesting a money transfer. It carries the amount, the start position and the duration in
 * seconds, plus optional progress and completion callbacks.
 */
using System;
using Drarorel.Multiplayer;
using UnityEngine;

namespace Assets.Scripts.Pool.Events.UI
{
    internal class TransferMoneyEvent : AbstractEvent
    {
        public float TransferDuration;
        public Vector3 Origin;
        public Money Money;
        public Action<float> OnChange;
        public Action OnFinish;
        
        /// <summary>
        /// Both callbacks default to null, so handlers need to check them before invoking.
        /// </summary>
        public TransferMoneyEvent(Money money, Vector3 origin, float duration, Action<float> onChange = null, Action onFinish = null)
        {
            Origin = origin;
            Money = money;
            OnChange = onChange;
            OnFinish = onFinish;
            TransferDuration = duration;
        }
    }
}
